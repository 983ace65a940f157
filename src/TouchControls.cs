// The on-screen buttons of a touch screen; false unless a touch screen sets them.
public static class TouchControls
{
    public static bool btn_accel, btn_decel, btn_left, btn_right, btn_up, btn_down, btn_item, btn_behind, btn_pause;
}
