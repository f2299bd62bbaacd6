/*
 * A triangle built from three Vertex2 objects, with an Index taken from a static counter. Corners
 * and edges stay null until SetTopology is called, so GetCorner, GetEdge and IndexOfCorner are
 * only meaningful after that. The index accessors map 0 and 1 to their slots and any other value
 * to slot 2.
 */
namespace App.Widgets {
	using Core;
	using UvEditing;

	public class Triangle : SelectableBase{
		public int Index;
		public int Label;
		public static int CreatedCount = 0;
		public ControlPoint Corner0;
		public ControlPoint Corner1;
		public ControlPoint Corner2;
		public Edge Edge0;
		public Edge Edge1;
		public Edge Edge2;
		public Vertex2 Vertex1;
		public Vertex2 Vertex0;
		public Vertex2 Vertex2;
		/// <summary>
		/// Label is stored as given; Index counts every Triangle constructed, starting at 0.
		/// </summary>
		public Triangle(int label,Vertex2 vertex0,Vertex2 vertex1,Vertex2 vertex2){
			Index = CreatedCount;
			CreatedCount++;
			Label = label;
			Vertex0 = vertex0;
			Vertex1 = vertex1;
			Vertex2 = vertex2;
		}
		/// <summary>
		/// Edge k and corner k are stored under the same index, but this method does not check how
		/// they relate to each other.
		/// </summary>
		public void SetTopology(ControlPoint corner0,ControlPoint corner1,ControlPoint corner2,Edge edge0,Edge edge1,Edge edge2){
			Corner0 = corner0;
			Corner1 = corner1;
			Corner2 = corner2;
			Edge0 = edge0;
			Edge1 = edge1;
			Edge2 = edge2;
		}
		public Edge GetEdge(int index) {
			if (index == 0) return this.Edge0; else if (index == 1) return this.Edge1; else return this.Edge2;
		} 
		
		public void SetEdge(int index,Edge edge) {
			if (index == 0) this.Edge0 = edge; else if (index == 1) this.Edge1 = edge; else this.Edge2 = edge;
		} 
		
		public ControlPoint GetCorner(int index) {
			if (index == 0) return this.Corner0; else if (index == 1) return this.Corner1; else return this.Corner2;
		} 
		
		public Vertex2 GetVertex(int index) {
			if (index == 0) return this.Vertex0; else if (index == 1) return this.Vertex1; else return this.Vertex2;
		} 
		
		/// <summary>
		/// Compares by reference and returns -1 when the point is not one of the three corners.
		/// </summary>
		public int IndexOfCorner(ControlPoint corner) {
			if (this.Corner0 == corner) return 0; else if (this.Corner1 == corner) return 1; else if (this.Corner2 == corner) return 2; else return -1;
		} 		
	}
}
