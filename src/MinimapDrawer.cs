using UnityEngine;

// Draws a race's karts on a map of the track: each kart's character icon at its world x and z, mapped
// into a fixed square in the lower right of the screen that fits the track's extent.
public class MinimapDrawer : MonoBehaviour
{
    public static bool drawMinimap = true;
    public Texture2D[] charIcons = new Texture2D[9];

    static KartController[] karts = new KartController[0];
    static Vector3 trackMin, trackMax;

    // Takes the race's karts, and the track's extent from its checkpoints, waypoints and karts.
    public static void UpdateKartControllers()
    {
        karts = FindObjectsOfType<KartController>();
        trackMin = Vector3.one * Mathf.Infinity;
        trackMax = Vector3.one * Mathf.NegativeInfinity;
        foreach (string tag in new[] { "Checkpoint", "AI Waypoint", "Kart" })
        {
            foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
            {
                Vector3 p = go.transform.position;
                trackMin = new Vector3(Mathf.Min(trackMin.x, p.x), 0, Mathf.Min(trackMin.z, p.z));
                trackMax = new Vector3(Mathf.Max(trackMax.x, p.x), 0, Mathf.Max(trackMax.z, p.z));
            }
        }
    }

    public void DrawMinimap()
    {
        float h = Screen.height, size = h / 3, icon = h / 24;
        float left = Screen.width - size - h / 40, top = h - size - h / 40;
        Vector3 extent = trackMax - trackMin;
        float scale = size / Mathf.Max(extent.x, extent.z, 1);
        foreach (KartController kc in karts)
        {
            if (kc == null) continue;
            Vector3 p = kc.transform.position;
            // Centred in the square; world z grows upward on the screen.
            float x = left + (size - extent.x * scale) / 2 + (p.x - trackMin.x) * scale;
            float y = top + size - (size - extent.z * scale) / 2 - (p.z - trackMin.z) * scale;
            GUI.DrawTexture(new Rect(x - icon / 2, y - icon / 2, icon, icon), charIcons[kc.characterID]);
        }
    }
}
