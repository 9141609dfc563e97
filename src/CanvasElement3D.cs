using UnityEngine;

/// <summary>
/// Shows a 3D object inside a UI element. The meshes under the given transform are scaled, through
/// parentTransform when it is set, so that their width fits the element's RectTransform.
/// </summary>
public class CanvasElement3D : MonoBehaviour
{
    public Transform parentTransform;

    private Transform m_transformWithMeshes;

    public void SetTransformWithMeshes(Transform t)
    {
        m_transformWithMeshes = t;
        Fit(t);
    }

    private void Update()
    {
        Fit(m_transformWithMeshes != null ? m_transformWithMeshes : parentTransform);
    }

    private void Fit(Transform meshes)
    {
        if (meshes == null)
        {
            return;
        }

        // Widest mesh at the current scale, in world units.
        float width = 0f;
        foreach (MeshFilter filter in meshes.GetComponentsInChildren<MeshFilter>(true))
        {
            if (filter.sharedMesh != null && filter.sharedMesh.bounds.size.x * filter.transform.lossyScale.x > width)
            {
                width = filter.sharedMesh.bounds.size.x * filter.transform.lossyScale.x;
            }
        }

        var rect = (RectTransform)transform;
        float rectWidth = Mathf.Min(rect.sizeDelta.x, rect.sizeDelta.y) * rect.lossyScale.x;
        if (width > 0f && rectWidth > 0f)
        {
            Transform scaled = parentTransform != null ? parentTransform : meshes;
            scaled.localScale = scaled.localScale * (rectWidth / width);
        }
    }
}
