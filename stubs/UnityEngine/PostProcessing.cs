// A plain stand-in for the engine's post-processing stack and standard image effects (no Unity
// here): they keep their settings and render nothing.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingModel { public bool enabled; }

    public class PostProcessingProfile : Object
    {
        public PostProcessingModel antialiasing = new PostProcessingModel(), ambientOcclusion = new PostProcessingModel(),
            bloom = new PostProcessingModel(), colorGrading = new PostProcessingModel(), chromaticAberration = new PostProcessingModel(),
            vignette = new PostProcessingModel(), dithering = new PostProcessingModel(), motionBlur = new PostProcessingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour { public PostProcessingProfile profile; }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj) => Object.Destroy(obj);
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : UnityEngine.MonoBehaviour { public UnityEngine.Transform focalTransform; }
}

// Imported by the game's files but not used: a namespace needs one type to exist.
namespace UnityEngine.UI { public class Text : Behaviour { } }
namespace UnityEngine.Assertions { public static class Assert { } }
