namespace UvEditing {
	using UnityEngine;
	using System.Collections.Generic;
	using App.Widgets;
	using Core;

	public class TriangleScaler : Core.UvCommand {
		private List<List<Triangle>> objects;
		private List<ScaleFacesCommand> scaleCommands;

		/// Scales the UV triangles of the given objects to a common density
		public TriangleScaler(List<List<Triangle>> d) {
			objects = d;
		}

		public override IEnumerator<float> Run() {
			scaleCommands = new List<ScaleFacesCommand>();
			
			/*
			 * Ideal way to calculate the normalize factor would be to apply a least
			 * square method. For now, a normalize factor is calculated per object
			 * and the average is used.
			 */
			float averageFactor = 0f;
			float factorCount = 0f;
			var factorList = new float[objects.Count];
			for (int i = objects.Count - 1; i >= 0; i--) {
				var n = calcNormalizeFactor(objects[i]);
				factorList[i] = n;
				// Objects with factor 0 (no triangle with positive area in both spaces) are left
				// out of the average and are never scaled.
				if (n > 0) {
					averageFactor += n;
					factorCount++;
				}
			}
			// With no positive factors this is 0/0, giving NaN, but it is never used then.
			averageFactor /= factorCount;
			
			/*
			 * For each object, scale it by the ratio of the average factor to
			 * its own factor, around the center of its bounds. GetBounds holds the
			 * size in width and height, so the center is (x + width/2, y + height/2).
			 */
			for (int i = objects.Count - 1; i >= 0; i--) {
				var l = objects[i];
				var b = TriangleSelection.GetBounds(l);
				var n = factorList[i];
				if (b.HasValue && n > 0) {
					var bounds = b.Value;
					var c = new Vector2(bounds.x + bounds.width / 2, bounds.y + bounds.height / 2);
					// Scaling by average/n multiplies this object's factor by that ratio. Example:
					// factor 0.1 and average 0.2 gives scale 2, bringing the factor to 0.2.
					var command = new ScaleFacesCommand(l, new Vector2(averageFactor / n, averageFactor / n), c);
					command.Run();
					scaleCommands.Add(command);
				}
			}

			return null;
		}

		public override void Execute() {
			for (var i = scaleCommands.Count - 1; i >= 0; i--)
				scaleCommands[i].Execute();
		}
		
		public override SelectionFlags GetKind() {
			return SelectionFlags.Value2 | SelectionFlags.Value4;
		}
		
		private float calcNormalizeFactor(List<Triangle> triangleList) {
			float factor = 0.0f;
			int count = 0;
			for (var i = triangleList.Count - 1; i >= 0; i--) {
				var tuple = triangleList[i];
				
				Vector3 a, b, c, d, e, f;

				a = tuple.Corner0.Vertices[0].Position;
				b = tuple.Corner0.Position;
				c = tuple.Corner1.Vertices[0].Position;
				d = tuple.Corner1.Position;
				e = tuple.Corner2.Vertices[0].Position;
				f = tuple.Corner2.Position;
				
				float area3d = TriangleSelection.TriangleArea(a, c, e);
				float area2d = TriangleSelection.TriangleArea(b, d, f);
				
				if (area3d > 0 && area2d > 0) {
					// Square root turns the area ratio into a linear scale. Example: UV area 0.04
					// over surface area 4 gives ratio 0.01, so factor 0.1.
					factor += Mathf.Sqrt(area2d / area3d);
					count++;
				}
			}
			
			return count > 0 ? factor / count : 0;
		}
	}
}
