/*
 * Lets subclasses track progress over a fixed number of steps: InitProgress allocates one slot per
 * step, SetStepProgress fills the slots, and GetAverageProgress returns their mean.
 */
using Core;

namespace UvEditing
{
    /// <summary>
    /// 複数段階の進行状況を持つコマンド
    /// </summary>
    public class ProgressCommand : UvCommand
    {
        /// <summary>
        /// 各段階の進行状況
        /// </summary>
        private float[] progress;

        /// <summary>
        /// 段階数を指定して進行状況を初期化する
        /// </summary>
        protected void InitProgress(int count)
        {
            // Must be called before the other two methods, which index this array.
            progress = new float[count];
        }

        /// <summary>
        /// 指定段階の進行状況を設定する
        /// </summary>
        protected void SetStepProgress(int index, float value)
        {
            progress[index] = value;
        }

        /// <summary>
        /// 全段階の進行状況の平均を取得する
        /// </summary>
        protected float GetAverageProgress()
        {
            float total = 0f;
            for (int i = progress.Length - 1; i >= 0; i--)
            {
                total += progress[i];
            }
            // Example: steps at 1, 0.5 and 0 average to 0.5.
            return total / progress.Length;
        }
    }
}
