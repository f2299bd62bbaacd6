/*
 * Holds a point in UV space that several mesh vertices share. Every method that moves it first
 * checks the frozen bits in Flags, then changes Position, then calls updateSpecial. updateSpecial
 * copies Position into the cached PosX, PosY and InvertedY fields. It also writes Position as the
 * UV of each vertex in Vertices whose Point is this one.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using UvEditing;


namespace App.Widgets {
	public class ControlPoint  : SelectableBase{
		/// <summary>
		/// Bitmask tested against Flags; when any of its bits is set, every move, set, rotate and
		/// scale method returns without touching Position.
		/// </summary>
		const int FrozenFlags = 24;
		public static int CreatedCount = 0;
		public int Id;
		public List<Triangle> Neighbours = new List<Triangle>();
		public List<Vertex2> Vertices;
		public Vector2 Position;
		public float PosX;
		public float PosY;
		public float InvertedY;
		public List<Edge> Edges = new List<Edge>();
		/// <summary>
		/// Id is taken from the static CreatedCount, so ids rise by one for each point constructed.
		/// The vertices list is stored as the caller's reference, not copied.
		/// </summary>
		public ControlPoint(ref List<Vertex2> vertices,Vector2 position){
			Id = CreatedCount;
			CreatedCount++;
			Vertices = vertices;
			Position = position;
			updateSpecial();
		}

		/// <summary>
		/// The clone shares the same Vertices list and Position but gets a new Id, default Flags
		/// and empty Neighbours and Edges. Its updateSpecial writes nothing, because no vertex has
		/// the clone as Point.
		/// </summary>
		public ControlPoint Clone() {
			return new ControlPoint(ref this.Vertices,this.Position);
		}


		public void Move(Vector2 offset) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position +=offset;
			this.updateSpecial();
		}
		
		public void SetX(float x) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position.x = x;
			this.updateSpecial();
		}

		public void SetY(float y) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position.y = y;
			this.updateSpecial();
		}

		public void SetPosition(float x,float y) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position.x = x;
			this.Position.y = y;		
			this.updateSpecial();
		}
		
		/// <summary>
		/// Goes through the float overload, so the frozen check applies here as well.
		/// </summary>
		public void SetPosition(Vector2 position) {
			this.SetPosition(position.x, position.y);
		}

		/// <summary>
		/// Rotation is done with y divided by aspect and then mapped back. Example: angle π/2,
		/// aspect 2, pivot (0,0), position (1,2): y/aspect gives (1,1), rotation gives (-1,1), and
		/// y*aspect gives (-1,2).
		/// </summary>
		public void RotateAndScale(float angle,float aspect,Vector2 pivot) {
			if(((int)Flags & FrozenFlags) > 0) return;
			var sin = Mathf.Sin(angle);
			var cos = Mathf.Cos(angle);
			this.Position -= pivot;
			this.Position.y /= aspect;
			var x = this.Position.x * cos - this.Position.y * sin;
			var y = this.Position.x * sin + this.Position.y * cos;
			this.Position.x = x;
			this.Position.y = y;
			this.Position.y *= aspect;
			this.Position += pivot;
			this.updateSpecial();
		}
		
		public void ScaleAround(Vector2 scale,Vector2 pivot) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position -= pivot;
			this.Position.x *= scale.x;
			this.Position.y *= scale.y;
			this.Position += pivot;
			this.updateSpecial();
		}
		
		/// <summary>
		/// Scales about the origin, whereas ScaleAround scales about a pivot.
		/// </summary>
		public void Scale(Vector2 scale) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position.x *= scale.x;
			this.Position.y *= scale.y;
			this.updateSpecial();
		}
		
		public void ScaleUniform(float scale) {
			if(((int)Flags & FrozenFlags) > 0) return;
			this.Position.x *= scale;
			this.Position.y *= scale;
			this.updateSpecial();
		}

		/// <summary>
		/// Only vertices whose Point is this one are written, on channel
		/// CommandRunner.CurrentUvChannel; a channel outside 0 to 3 leaves them unchanged through
		/// SetUV.
		/// </summary>
		void updateSpecial() {
			this.PosX = this.Position.x;
			this.PosY = this.Position.y;
			this.InvertedY = -this.Position.y;
			for (var num = this.Vertices.Count - 1; num >= 0; num--) {
				var obj = this.Vertices[num];
				if (obj.Point == this) obj.SetUV(CommandRunner.CurrentUvChannel, this.Position);
			}
		} 
	}
	
}
