using UnityEngine;

//A script for mirror cameras: flips the projection horizontally and inverts culling while rendering.
[System.Serializable]
[RequireComponent (typeof (Camera))]
public class invertMirror : MonoBehaviour
{
  /// <summary>
  /// Matrices are reset first so the mirror flip is applied once per frame, not compounded.
  /// </summary>
  void OnPreCull()
  {
    GetComponent<Camera>().ResetWorldToCameraMatrix ();
    GetComponent<Camera>().ResetProjectionMatrix ();
    // Negating x mirrors the image left to right, which reverses triangle winding.
    GetComponent<Camera>().projectionMatrix *= Matrix4x4.Scale(new Vector3(-1f, 1, 1));
  }

  void OnPreRender()
  {
    // Compensates for the reversed winding so front faces are not culled; restored after rendering
    // so other cameras are unaffected.
    GL.invertCulling = true;
  }

  void OnPostRender()
  {
    GL.invertCulling = false;
  }
}
