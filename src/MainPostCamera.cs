using UnityEngine;

/// <summary>
/// On the main camera: the scene is rendered by this object's Camera (CullMask) and then by
/// postCam, the second camera, which takes the layers of PostCullMask through postShader.
/// </summary>
public class MainPostCamera : MonoBehaviour
{
    public Camera postCam;
    public Shader postShader;

    public int CullMask
    {
        get { return GetComponent<Camera>().cullingMask; }
        set { GetComponent<Camera>().cullingMask = value; }
    }

    public int PostCullMask
    {
        get { return postCam.cullingMask; }
        set { postCam.cullingMask = value; }
    }
}
