/*
 * Runs a list of child commands in insertion order as one command, reporting combined progress
 * through Run's float sequence. Each child has a progress weight and a breaking flag. The weights
 * are summed into totalProgress, so each yielded value is the weighted share finished so far.
 * After each child, its result decides whether the list stops and what result the composite
 * reports. Execute calls every child's Execute in reverse order, and GetKind ORs the children's
 * kind flags together.
 */
using System.Collections.Generic;
using System;
using Core;

namespace UvEditing
{
	/// <summary>
	/// コマンドオブジェクトリスト管理クラス
	/// </summary>
	public class CompositeCommand : UvCommand
	{
        /// <summary>
        /// コマンドの情報管理クラス
        /// </summary>
		private class PELTETRACommandInfo
		{
			public UvCommand command = null;
			public float progress;
			/// <summary>
            /// この値が真の時、このコマンドの結果によってはリストの実行をそこで止める
            /// </summary>
			public bool breaking;

			public PELTETRACommandInfo(UvCommand command, float progress, bool breaking)
			{
                this.command = command;
                this.progress = progress;
                this.breaking = breaking;
			}
		}

        /// <summary>
        /// コマンド情報リスト
        /// </summary>
        private List<PELTETRACommandInfo> commandInfoList = null;

        /// <summary>
        /// コマンド実行状況配分の合計
        /// </summary>
        float totalProgress = 0;

		/// <summary>
        /// コマンドオブジェクトリスト管理クラスのコンストラクタ
		/// </summary>
		public CompositeCommand()
		{
            commandInfoList = new List<PELTETRACommandInfo>();
		}

        /// <summary>
        /// コマンドオブジェクトリストへの追加メソッド
        /// </summary>
        /// <param name="command">command　追加するコマンドオブジェクト</param>
        public void Add(UvCommand command)
        {
            this.AddWeighted(command, 1);
        }
        /// <summary>
        /// コマンドオブジェクトリストへの追加メソッド
        /// </summary>
        /// <param name="command">command　追加するコマンドオブジェクト</param>
        /// <param name="progress">progress　コマンド実行状況配分</param>
        public void AddWeighted(UvCommand command, float progress)
        {
            this.AddCommand(command, progress, false);
        }

        /// <summary>
        /// コマンドオブジェクトリストへの追加メソッド
        /// </summary>
        /// <param name="command">command　追加するコマンドオブジェクト</param>
        /// <param name="progress">progress　コマンド実行状況配分</param>
        /// <param name="breaking">breaking　結果に応じて実行を止めるかどうか</param>
        public void AddCommand(UvCommand command, float progress, bool breaking)
        {
            // 指定されたオブジェクトを追加する
            if (command != null)
            {
                // Drops null commands without counting their weight, so adding null changes
                // nothing.
                this.commandInfoList.Add(new PELTETRACommandInfo(command, progress, breaking));
                // 実行状況配分の合計にも加算
                this.totalProgress += progress;
            }
        }

        /// <summary>
        /// コマンド実行メソッド
        /// </summary>
        public override IEnumerator<float> Run()
        {
            // コマンド実行進行状況
            float commandProgress = 0;
            // 追加されている数だけ
            this.SetResult(EventPhase.Value0);
            // The result starts at Value0. A child returning Value1 switches it to Value1, and a
            // child that stops the list has its result copied over before the run ends.
            for (int i = 0; i < this.commandInfoList.Count; ++i)
            {
                PELTETRACommandInfo commandInfo = this.commandInfoList[i];
                // A child whose Run returns null yields nothing but is still counted in progress
                // and checked for its result.
                IEnumerator<float> task = commandInfo.command.Run();
                if (task != null)
                {
                    while (task.MoveNext())
                    {
                        // コマンド実行状況更新
                        float progress = commandInfo.progress * task.Current;
                        // Example: with weights 1 and 0.1 (total 1.1), a value of 0.5 from the
                        // second child yields (1 + 0.05) / 1.1 ≈ 0.955.
                        yield return (commandProgress + progress) / this.totalProgress;
                    }
                }

                // 1つ終わったら次のコマンドに進む前に進行状況を更新しておく
                commandProgress += commandInfo.progress;
				// 状態チェック
                EventPhase result = commandInfo.command.GetResult();
                // Value2 always stops the list. Value0 stops it only for children added with
                // breaking true, as CreateFaceCommand's projections are.
                if (result == EventPhase.Value2 || (result == EventPhase.Value0 && commandInfo.breaking))
                {
                    // 途中中断処理
                    this.SetResult(result);
                    yield break;
                }
                if (result == EventPhase.Value1)
                {
                    this.SetResult(EventPhase.Value1);
                }
            }
        }


        /// <summary>
        /// 各コマンドの実行メソッドを呼ぶ
        /// </summary>
        public override void Execute()
        {
            // Runs backwards, so the last command added executes first.
            for ( int i = this.commandInfoList.Count - 1; i >= 0; --i )
            {
                this.commandInfoList[i].command.Execute();
            }
        }

        /// <summary>
        /// 各コマンドの種別フラグをまとめて取得する
        /// </summary>
        public override SelectionFlags GetKind()
        {
            // Returns Value0 for an empty list.
            SelectionFlags retc = SelectionFlags.Value0;
            foreach( var info in commandInfoList )
            {
                retc |= info.command.GetKind();
            }
            return( retc );
        }

        /// <summary>
        /// 各コマンドに対してactionを実行する
        /// </summary>
        public void ForEachCommand( Action<UvCommand> action )
        {
            foreach( var info in commandInfoList )
            {
                action( info.command );
            }
        }
	}
}
