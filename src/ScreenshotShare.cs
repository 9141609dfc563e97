/*
 * Renders a camera into a new ARGB32 render texture with a 16-bit depth buffer, at the camera's
 * pixel size. RTImage attaches post-processing with the Effects profile for that one render only.
 * It then removes the effects and points the camera back at the screen.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class ScreenshotShare : MonoBehaviour
{
    private Camera m_mainCamera;
    private Texture2D m_screenshot;

    public PostProcessingProfile Effects;

    void Awake()
    {
        m_mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
    }

    void Update()
    {

    }

    RenderTexture RTImage(Camera cam)
    {
        RenderTexture currentRT = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 16, RenderTextureFormat.ARGB32);
        cam.targetTexture = currentRT;

        PostProcessingBehaviour postProcessing =
            cam.gameObject.AddComponent(typeof(PostProcessingBehaviour)) as PostProcessingBehaviour;
        postProcessing.profile = Effects;

        cam.Render();
        Destroy(postProcessing);
        cam.targetTexture = null;
        return currentRT;
    }
}
