using UnityEngine;

public class FPS : MonoBehaviour
{
    static float fps = 30f;
    float timetorender = 0; 
    float interval = 1f;
	float relativeposition = 0f;
	
    int frames = 0;

    void Update() {
		// Slides the counter in or out at about 5 times per second of real time, still easing out
		// after it is turned off.
		relativeposition = Mathf.Lerp(relativeposition, (GUIController.fpsCounter) ? 1f : 0f, Time.unscaledDeltaTime*5f);

        if (!GUIController.fpsCounter) return;
		
        interval -= Time.unscaledDeltaTime;
        timetorender += Time.unscaledDeltaTime;
		frames++;
        // The interval goes up by 1 each pass rather than being reset, so leftover time carries
        // over and a long stall catches up in a single frame.
        while (interval <= 0) {
            // New fps = total number of frames over the last interval / total amount of time for that interval
            if (frames > 0) fps = frames / timetorender;
            // One more interval has passed
            interval++;
            // Reset the amount of time rendering
            timetorender = 0;
            // Reset the time this interval has taken
            frames = 0;
        }
    }
    
    void OnGUI()
    {
		GUIController GUIC = GetComponent<GUIController>();
		if (GUIC && GUIController.fpsCounter) {

			int height = Screen.height, width = Screen.width;

            GUIC.mainStyle.font = GUIC.font[1];
            GUIC.mainStyle.fontSize = (height / 40); 

            // At relativeposition 0 the label sits one sixth of the screen height past the right
            // edge; at 1 it sits a sixth of the height in from it.
            GUIC.DrawMenuButton(-1, new Rect(width + height / 6 - (height / 6) * relativeposition*2f, height / 100, height / 6, height / 32), 0, "FPS "+fps.ToString ("F1"), (TextAnchor.MiddleLeft), 0, false);
		}
    }
}
