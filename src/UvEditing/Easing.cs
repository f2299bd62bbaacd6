/*
 * Interpolates from start to end along easing curves, with t from 0 to 1 giving start to end.
 */
namespace UvEditing {
	public class Easing {
		public static float EaseInOutCubic(float start,float end,float t) {
			end-=start;
			t*=2f;
			if(t<1f) {
				return end/2f*t*t*t+start;
			} else {
				t-=2f;
				// Example: EaseInOutCubic(0,10,0.5) doubles t to 1, then shifts it to -1, giving
				// 5*(-1+2)=5, the midpoint.
				return end/2f*(t*t*t+2f)+start;
			}
		}
		public static float EaseOutSine(float start,float end,float t) {
			end-=start;
			return -end/2f*(UnityEngine.Mathf.Cos(3.1415927f*t)-1f)+start;
		}
		public static float EaseInOutQuad(float start,float end,float t) {
			end-=start;
			t*=2f;
			if(t<1f) {
				return end/2f*t*t+start;
			} else {
				t-=1f;
				return -end/2f*(t*(t-2f)-1f)+start;
			}
		}
		public Easing():base() {
		}
	}
}
