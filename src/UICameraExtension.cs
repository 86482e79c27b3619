/// <summary>
/// Switches a UICamera on or off by setting its enabled flag.
/// </summary>
static class UICameraExtension {

	public static void setEnableAllInteractions(this UICamera camera, bool enable) {
		camera.enabled = enable;
	}
}
