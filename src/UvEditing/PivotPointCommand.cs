/*
 * Changes the pivot-point setting in a reversible way. Run saves the current setting, plus the
 * current pivot position when Flag512 is set, before writing the new value; Execute writes the
 * saved values back.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace UvEditing
{
    public class PivotPointCommand : UvCommand
    {
        private ModifierFlags targetPivotPoint;
        private ModifierFlags prevPivotPoint;

        private Vector2? pivotPointPosition;

        public PivotPointCommand(ModifierFlags targetPivotPoint)
        {
            this.targetPivotPoint = targetPivotPoint;
        }

        public override IEnumerator<float> Run()
        {
            prevPivotPoint = EditorSettings.Instance().GetSetting<ModifierFlags>(SettingKey.Value11);

            if ((prevPivotPoint & ModifierFlags.Flag512) > 0) pivotPointPosition = CommandRunner.Instance().GetPivotPoint();

            EditorSettings.Instance().SetSetting(SettingKey.Value11, (int)targetPivotPoint);

            // Returns no iterator, so the whole change happens within Run.
            return null;
        }

        public override void Execute()
        {
            EditorSettings.Instance().SetSetting(SettingKey.Value11, (int)prevPivotPoint);

            // The position is restored only if Run captured it, so Run must come first.
            if ((prevPivotPoint & ModifierFlags.Flag512) > 0 && pivotPointPosition != null) CommandRunner.Instance().A((Vector2)pivotPointPosition);
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value4;
        }
    }
}
