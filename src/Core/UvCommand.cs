/*
 * Provides the base command that the UV editing commands override. Run yields float progress
 * values, and returns null here, meaning there is nothing to step through. GetKind reports kind
 * flags. The result is kept in a protected field that starts at EventPhase.Value1, is read through
 * GetResult and is written through SetResult.
 */
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// コマンド基底クラス
    /// </summary>
    public class UvCommand
    {
        /// <summary>
        /// 実行結果
        /// </summary>
        protected EventPhase currentResult = EventPhase.Value1;

        /// <summary>
        /// コマンド実行メソッド
        /// </summary>
        public virtual IEnumerator<float> Run()
        {
            // CompositeCommand.Run accepts a null enumerator: it skips stepping and reads the
            // command's result at once.
            return null;
        }

        public virtual void Execute()
        {
        }

        public virtual void Begin()
        {
        }

        /// <summary>
        /// 種別フラグ取得メソッド
        /// </summary>
        public virtual SelectionFlags GetKind()
        {
            return SelectionFlags.Value0;
        }

        /// <summary>
        /// 実行結果取得メソッド
        /// </summary>
        public virtual EventPhase GetResult()
        {
            return currentResult;
        }

        /// <summary>
        /// 実行結果設定メソッド
        /// </summary>
        protected virtual void SetResult(EventPhase result)
        {
            currentResult = result;
        }

        public virtual bool IsFinished()
        {
            return false;
        }
    }
}
