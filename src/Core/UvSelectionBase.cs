/*
 * Serves as the abstract base for selection types. Subclasses supply hit testing, bounds and the
 * edit operations, each returning a UvCommand, while this class builds composite commands over a
 * shared list of MeshEditSession objects. The Collect methods fall back to every object's faces
 * when the subclass reports no selection. The Create methods feed those face sets into projection,
 * unwrapping or packing commands, combined in a CompositeCommand with progress weights. Per-object
 * work goes through ForEachObject or ExecuteForEach.
 */
using System;
using System.Collections.Generic;

using UnityEditor;

using UnityEngine;
using App.Widgets;
using UvEditing;

namespace Core
{
    /// <summary>
    /// 選択系処理抽象化クラス
    /// </summary>
    public abstract class UvSelectionBase
    {
        /// <summary>
        /// Builds one command for a session and may return null, which CompositeCommand.Add
        /// ignores.
        /// </summary>
        protected delegate UvCommand UvObjectSelector( MeshEditSession uvGameObject );

        /// <summary>
        /// メッシュ情報管理クラスのリスト
        /// </summary>
        protected List<MeshEditSession> Objects;

        public abstract SelectableBase HitTest( Vector4 point, LayoutOptions filter );

        public abstract Rect? GetBounds();

        public abstract int GetElementCount();

        public abstract Vector2 GetCenter();

        public abstract void Invalidate();

        public abstract Vector2? ProjectPoint( Vector4 point );

        public abstract UvCommand MoveAt( Vector4 point, bool shiftOn );

        public abstract UvCommand MoveInView( SceneView sceneView, Vector2 delta, bool shiftOn );

        public abstract UvCommand ResetPosition();

        public abstract UvCommand RotateAt( Vector4 point, bool shiftOn );

        public abstract UvCommand RotateInView( SceneView sceneView, Vector2 delta, bool shiftOn );

        public abstract UvCommand ScaleToRect( Rect rect, bool shiftOn );

        public abstract UvCommand ScaleToRectInView( SceneView sceneView, Rect rect, bool shiftOn );

        public abstract UvCommand FitToRect( Rect rect, bool shiftOn );

        public abstract UvCommand FitToRectInView( SceneView sceneView, Rect rect, bool shiftOn );

        public abstract UvCommand MirrorHorizontal();

        public abstract UvCommand MirrorVertical();

        public abstract UvCommand RotateClockwise();

        public abstract UvCommand RotateCounterClockwise();

        public abstract UvCommand Reverse();

        public abstract UvCommand ScaleBy( float amount );

        public abstract UvCommand OffsetBy( float amount );

        public abstract UvCommand ApplyWith( Vector2 value, UvCommand command );

        public abstract UvCommand ApplyAt( float valueX, float valueY, Vector2 value, UvCommand command );

        public abstract UvCommand ApplyBetween( Vector2 from, Vector2 to, UvCommand command );

        public abstract UvCommand SnapToGrid();

        public abstract UvCommand AlignToAxis();

        public abstract UvCommand ApplyPivot( EditMode mode );

        public abstract UvCommand ApplySnap( DisplayMode mode );

        public abstract UvCommand SplitEdges();

        public abstract UvCommand JoinEdges();

        public abstract UvCommand ShiftBy( float amount, bool flag, float limit );

        public abstract UvCommand NudgeBy( Vector4 delta );

        public abstract Dictionary<MeshEditSession, List<Triangle>> GetFacesByObject();

        public abstract List<Triangle> GetFaces();

        public abstract List<List<Triangle>> GetFaceGroups();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UvSelectionBase( ref List<MeshEditSession> objects )
        {
            // Stores the list reference itself, so sessions that are later added to or removed
            // from the caller's list are seen by every later call.
            Objects = objects;
        }

        /// <summary>
        /// 全オブジェクトの面、線、頂点のフラグを切り替えるコマンドを作成する
        /// </summary>
        public UvCommand BuildVisibleCommand()
        {
            // Returns one CompositeCommand with a child per session. Each child holds three
            // SetElementFlagsCommand instances, for faces, edges and points filtered by
            // LayoutOptions.Value4, all given Value4 and Value1.
            return( ExecuteForEach(
                ( uvGameObject ) => {
                    List<Triangle>     faceList  = TriangleSelection.FilterByFlags( uvGameObject.Triangles,LayoutOptions.Value4 );
                    List<Edge>         lineList  = SegmentMath.FilterEdgesByFlags( uvGameObject.Points,LayoutOptions.Value4 );
                    List<ControlPoint> pointList = VertexPicking.FilterVerticesByFlags( uvGameObject.Edges,LayoutOptions.Value4 );
                    CompositeCommand command = new CompositeCommand();
                    command.Add( new SetElementFlagsCommand<Triangle>( faceList ,LayoutOptions.Value4,LayoutOptions.Value1 ) );
                    command.Add( new SetElementFlagsCommand<Edge>( lineList ,LayoutOptions.Value4,LayoutOptions.Value1 ) );
                    command.Add( new SetElementFlagsCommand<ControlPoint>( pointList,LayoutOptions.Value4,LayoutOptions.Value1 ) );
                    return( command );
                }
            ) );
        }

        /// <summary>
        /// 全オブジェクトの面、線、頂点のフラグを切り替えるコマンドを作成する
        /// </summary>
        public UvCommand BuildSelectedCommand()
        {
            // Has the same shape as BuildVisibleCommand but filters with and passes
            // LayoutOptions.Value8 instead of Value4.
            return( ExecuteForEach(
                ( uvGameObject ) => {
                    List<Triangle>     faceList  = TriangleSelection.FilterByFlags( uvGameObject.Triangles,LayoutOptions.Value8 );
                    List<Edge>         lineList  = SegmentMath.FilterEdgesByFlags( uvGameObject.Points,LayoutOptions.Value8 );
                    List<ControlPoint> pointList = VertexPicking.FilterVerticesByFlags( uvGameObject.Edges,LayoutOptions.Value8 );
                    CompositeCommand command = new CompositeCommand();
                    command.Add( new SetElementFlagsCommand<Triangle>( faceList ,LayoutOptions.Value8,LayoutOptions.Value1 ) );
                    command.Add( new SetElementFlagsCommand<Edge>( lineList ,LayoutOptions.Value8,LayoutOptions.Value1 ) );
                    command.Add( new SetElementFlagsCommand<ControlPoint>( pointList,LayoutOptions.Value8,LayoutOptions.Value1 ) );
                    return( command );
                }
            ) );
        }

        /// <summary>
        /// 選択された面に対するコマンドを作成する
        /// </summary>
        public UvCommand CreateSelectedFacesCommand()
        {
            // Relaxes the selected faces, or the faces of every object filtered by Value7 when
            // nothing is selected.
            return( new UvRelaxer( CollectFaces( true ) ) );
        }

        /// <summary>
        /// 空のコマンドを返す
        /// </summary>
        public UvCommand CreateEmptyCommand()
        {
            // A caller that adds this result to a CompositeCommand gets no entry, because null
            // commands are dropped.
            return( null );
        }

        /// <summary>
        /// 選択された面を配置するコマンドを作成する
        /// </summary>
        public UvCommand CreatePolylineCommand( GroupKind kind, float marginX, float marginY, bool flagA, bool flagB )
        {
            List<Triangle> faces = CollectFaces( true );
            // Only GroupKind.Value0 builds a packer, and any other kind returns null. This packer
            // gets true as its last argument, while the Create methods below pass false.
            switch( kind )
            {
                case GroupKind.Value0:
                    return( new TrianglePacker( faces, marginX, marginY, flagA, flagB, true ) );
            }
            return( null );
        }

        /// <summary>
        /// 面リストに対するコマンドを作成する
        /// </summary>
        public UvCommand CreateFaceListCommand( List<Triangle> faces )
        {
            return( new TriangleFitCommand( faces ) );
        }

        /// <summary>
        /// 選択されている面情報をオブジェクトごとに取得する
        /// 選択が無ければ全オブジェクトの面情報を取得する
        /// </summary>
        public Dictionary<MeshEditSession,List<Triangle>> CollectFacesByObject( bool fillIfEmpty )
        {
            // Returns the subclass result as it is. The fallback runs only when fillIfEmpty is
            // true and no object has selected faces; it adds one entry per session with that
            // session's triangles filtered by LayoutOptions.Value7.
            Dictionary<MeshEditSession,List<Triangle>> retc = GetFacesByObject();
            if( fillIfEmpty && retc.Count == 0 ) ForEachObject( ( uvGameObject ) => retc.Add( uvGameObject, TriangleSelection.FilterByFlags( uvGameObject.Triangles,LayoutOptions.Value7 ) ) );
            return( retc );
        }

        /// <summary>
        /// 選択されている面情報を取得する
        /// 選択が無ければ全オブジェクトの面情報を取得する
        /// </summary>
        public List<Triangle> CollectFaces( bool fillIfEmpty )
        {
            // Applies the same fallback as CollectFacesByObject, but all faces go into one flat
            // list.
            List<Triangle> retc = GetFaces();
            if( fillIfEmpty && retc.Count == 0 ) ForEachObject( ( uvGameObject ) => retc.AddRange( TriangleSelection.FilterByFlags( uvGameObject.Triangles,LayoutOptions.Value7 ) ) );
            return( retc );
        }

        /// <summary>
        /// 選択されている面情報をグループ形式で取得する
        /// 選択が無ければ全オブジェクトの面をオブジェクトごとのグループにする
        /// </summary>
        public List<List<Triangle>> CollectFaceGroups( bool fillIfEmpty )
        {
            List<List<Triangle>> retc = GetFaceGroups();
            // Unlike the other fallbacks, this one copies all of a session's triangles with no
            // flag filter, one group per session, so a session without triangles yields an empty
            // group.
            if( fillIfEmpty && retc.Count == 0 ) ForEachObject( ( uvGameObject ) => {
                List<Triangle> grp = new List<Triangle>();
                grp.AddRange( uvGameObject.Triangles );
                retc.Add( grp );
            } );
            return( retc );
        }

        /// <summary>
        /// 面グループごとに投影コマンドを作成する
        /// </summary>
        public UvCommand CreateFaceCommand( ToolGroup tool, bool pack, bool adjust, bool option )
        {
            // Builds one projection command per face group, then at most one packing or fitting
            // pass over all the faces.
            CompositeCommand commandList = new CompositeCommand();
            List<List<Triangle>> groups = CollectFaceGroups( true );
            List<Triangle> allFaces = new List<Triangle>();
            
            foreach( var group in groups )
            {
                // Skips empty groups because group[0] is needed to find the owning session.
                if( group.Count == 0 )
                {
                    continue;
                }
                // Takes the session from the first face's Vertex0, so the whole group is projected
                // with that one session.
                MeshEditSession session = group[0].Vertex0.Owner;
                // Adds each projection with weight 1 and breaking true, so a Value0 result from it
                // stops the composite run. A ToolGroup value not listed adds no command, but its
                // faces still join allFaces.
                switch( tool )
                {
                    case ToolGroup.Value3:
                        commandList.AddCommand( new CubeDirectionProjection( session, group, adjust, option ), 1f, true );
                        break;
                    case ToolGroup.Value0:
                        commandList.AddCommand( new ForwardUpProjection( session, group, adjust, option, Vector3.left, Vector3.forward ), 1f, true );
                        break;
                    case ToolGroup.Value1:
                        commandList.AddCommand( new ForwardUpProjection( session, group, adjust, option, Vector3.up, Vector3.back ), 1f, true );
                        break;
                    case ToolGroup.Value2:
                        commandList.AddCommand( new ForwardUpProjection( session, group, adjust, option, Vector3.back, Vector3.back ), 1f, true );
                        break;
                    case ToolGroup.Value4:
                        commandList.AddCommand( new SceneViewProjection( session, group, adjust ), 1f, true );
                        break;
                }
                allFaces.AddRange( group );
            }
            // Packing takes priority over adjusting, and with neither flag set only the
            // projections run. The small weights keep the final pass from dominating progress:
            // with three groups and pack set, packing covers 0.1 of a total of 3.1.
            if( allFaces.Count > 0 )
            {
                if( pack )
                {
                    commandList.AddWeighted( new TrianglePacker( allFaces, 0.02f, 0.02f, adjust, true, false ), 0.1f );
                }
                else if( adjust )
                {
                    commandList.AddWeighted( CreateFaceListCommand( allFaces ), 0.05f );
                }
            }
            return( commandList );
        }

        /// <summary>
        /// 面グループごとに展開コマンドを作成する
        /// </summary>
        public UvCommand CreateEdgeCommand( PanelKind kind, float amount, bool adjust )
        {
            CompositeCommand commandList = new CompositeCommand();
            List<List<Triangle>> groups = CollectFaceGroups( true );
            List<Triangle> allFaces = new List<Triangle>();
            
            // Unlike in CreateFaceCommand, empty groups are not skipped here; for PanelKind.Value0
            // they still go to UvFlattenMapper.
            foreach( var group in groups )
            {
                switch( kind )
                {
                    case PanelKind.Value0:
                        commandList.AddCommand( new UvFlattenMapper( group, amount, adjust ), 1f, true );
                        break;
                }
                allFaces.AddRange( group );
            }
            if( allFaces.Count > 0 )
            {
                // Packing always runs when there are faces, weighted 0.1 against 1 per group.
                commandList.AddWeighted( new TrianglePacker( allFaces, 0.02f, 0.02f, adjust, true, false ), 0.1f );
            }
            return( commandList );
        }

        /// <summary>
        /// オブジェクトごとの面に対するコマンドを作成する
        /// </summary>
        public UvCommand CreateVertexCommand( StatusKind kind, bool adjust )
        {
            // Splits the work by owning session via CollectFacesByObject rather than by face
            // group, adding one FaceGroupCommand per session for StatusKind.Value0.
            CompositeCommand commandList = new CompositeCommand();
            Dictionary<MeshEditSession,List<Triangle>> facesByObject = CollectFacesByObject( true );
            List<Triangle> allFaces = new List<Triangle>();
            
            foreach( var pair in facesByObject )
            {
                switch( kind )
                {
                    case StatusKind.Value0:
                        commandList.AddCommand( new FaceGroupCommand( pair.Key, pair.Value ), 1f, true );
                        break;
                }
                allFaces.AddRange( pair.Value );
            }
            if( allFaces.Count > 0 )
            {
                commandList.AddWeighted( new TrianglePacker( allFaces, 0.02f, 0.02f, adjust, true, false ), 0.1f);
            }
            return( commandList );
        }

        /// <summary>
        /// すべてのオブジェクトに対してactionを実行する
        /// </summary>
        protected void ForEachObject( Action<MeshEditSession> action )
        {
            // Iterates the shared Objects list, so the action must not add or remove sessions, or
            // List enumeration throws.
            foreach( MeshEditSession session in Objects )
            {
                action( session );
            }
        }

        /// <summary>
        /// すべてに対してselector関数を実行する
        /// </summary>
        protected CompositeCommand ExecuteForEach( UvObjectSelector selector )
        {
            // Never stops early, so every session's non-null command is kept.
            return( ExecuteFirstMatch( selector, false ) );
        }

        /// <summary>
        /// すべてに対してselector関数を実行する
        /// stopOnNotNullが真なら実行結果がnullでない時点で止める
        /// </summary>
        protected CompositeCommand ExecuteFirstMatch( UvObjectSelector selector, bool stopOnNotNull )
        {
            // With stopOnNotNull set, sessions are visited in list order and the first non-null
            // command ends the loop, so at most one command is kept. Example: if the selector
            // returns null, A, B for three sessions, only A is kept.
            CompositeCommand commandList = new CompositeCommand();
            UvCommand c;
            foreach( MeshEditSession session in Objects )
            {
                c = selector( session );
                // Adding a null result has no effect, because AddCommand ignores null.
                commandList.Add( c );
                if( stopOnNotNull && null != c )break;
            }
            return( commandList );
        }
    }
}
