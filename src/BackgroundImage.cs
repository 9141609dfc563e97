/*
 * Takes a one-off snapshot of the main camera for display behind UI. Awake finds the camera tagged
 * "MainCamera" and this object's RawImage, and collects the camera's post-effect components.
 * OnEnable renders that camera once into a new RenderTexture, with the post effects switched on
 * for that render only, and shows the result on the RawImage. OnDisable destroys the texture, so
 * each enable produces a fresh snapshot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(RawImage))]
public class BackgroundImage : MonoBehaviour
{
    Camera m_mainCamera;
    RawImage m_backgroundImage;

    public List<PostEffectsBase> Components = new List<PostEffectsBase>();


    void Awake()
    {
        m_mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        m_backgroundImage = GetComponent<RawImage>();
        // Overwrites whatever list was set in the inspector with the post effects found on the
        // camera.
        Components = m_mainCamera.GetComponents<PostEffectsBase>().ToList();
    }

    void OnEnable()
    {
        // The camera's enabled state is saved so the temporary change below can be undone once the
        // snapshot is taken.
        var isCameraEnabled = m_mainCamera.enabled;

        m_mainCamera.enabled = true;
        // A white tint shows the texture with its colours unchanged.
        m_backgroundImage.color = Color.white;

        m_backgroundImage.texture = RTImage(m_mainCamera);
        m_mainCamera.enabled = isCameraEnabled;
    }

    void OnDisable()
    {
        // Releases the texture created in OnEnable; the next enable allocates a new one.
        Destroy(m_backgroundImage.texture);
    }

    RenderTexture RTImage(Camera cam)
    {
        #region Setup
        // A new RenderTexture is created on every enable, and destroyed on disable, sized to the
        // camera in pixels with a 16-bit depth buffer.
        RenderTexture rt = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 16, RenderTextureFormat.ARGB32);
        cam.targetTexture = rt;
        #endregion

        #region Screenshot

        foreach (var post in Components)
        {
            // Effects are enabled only around this render and are left disabled afterwards,
            // whatever their earlier state.
            post.enabled = true;
        }
        cam.Render();
        foreach (var post in Components)
        {
            post.enabled = false;
        }

        // Clearing the target lets the camera draw to the screen again rather than into the
        // snapshot.
        cam.targetTexture = null;
        #endregion  

        return rt;
    }
}
