/*
 * Lists four layout values: LEFT, RIGHT, TOP and BOTTOM.
 */
namespace talvirel {

	public enum VRVideoMode {
		LEFT,
		RIGHT,
		TOP,
		BOTTOM
	}
}
