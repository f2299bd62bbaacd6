/*
 * Converts between UnityEngine.Color and packed 32-bit integers or hex strings, with alpha in the
 * top byte and then red, green and blue.
 */
namespace Core {
	public class ColorUtility {
		public static UnityEngine.Color FromHex(string hex) {
			return Core.ColorUtility.FromUInt(System.Convert.ToUInt32(hex,16));
		}
		public static string ToHex(UnityEngine.Color color) {
			return Core.ColorUtility.ToUInt(color).ToString("X8");
		}
		public static UnityEngine.Color FromUInt(uint value) {
			// Example: 0xFF00FF00 gives alpha 1, red 0, green 1, blue 0.
			return new UnityEngine.Color((float)(value>>16&255u)/255f,(float)(value>>8&255u)/255f,(float)(value&255u)/255f,(float)(value>>24&255u)/255f);
		}
		public static uint ToUInt(UnityEngine.Color color) {
			// The byte casts truncate, so a channel of 0.999 packs as 254.
			return (uint)((byte)(color.r*255f))<<16|(uint)((byte)(color.g*255f))<<8|(uint)((byte)(color.b*255f))|(uint)((byte)(color.a*255f))<<24;
		}
		public static string ToHexRgb(UnityEngine.Color color) {
			return "#"+((byte)(color.r*255f)).ToString("X2")+((byte)(color.g*255f)).ToString("X2")+((byte)(color.b*255f)).ToString("X2");
		}
		public ColorUtility():base() {
		}
	}
}
