/*
 * Captures what a second camera has rendered and shows it on a quad that fills the game camera's
 * view. The image can appear as a still picture, as a blurred picture that fades in, or shrink
 * while the screen fades to black. Start builds the quad and the textures, and must run before any
 * public method, since they all use the mesh renderer, property block and textures it creates. The
 * capture methods copy the camera's render texture into TargetTexture and hand it to the renderer
 * through the shared property block. FixedUpdate then moves that block's "_Fade" value while one
 * of the two fade flags is set.
 */
using Mivevik.Tools.Jukebox;
using Mivevik.Tools.SpawnSystem;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SelmeRel.WordsWithFam;

public class ScreenshotObject : MonoBehaviour
{
    //PUBLIC//
    [SerializeField] public static ScreenshotObject singleton;
    [SerializeField] public Camera mainCam;
    [SerializeField] public RenderTexture renderTex;
    [SerializeField] public Texture2D TargetTexture;
    [SerializeField] public Material BlurFadeMat;
    [SerializeField] public Material SolidMat;
    [SerializeField] public Material targetMat;

    /// <summary>
    /// PartA to PartD are the UVs of the quad's bottom-left, bottom-right, top-left and top-right
    /// corners, in that order.
    /// </summary>
    [SerializeField] public Vector2 PartA;
    [SerializeField] public Vector2 PartB;
    [SerializeField] public Vector2 PartC;
    [SerializeField] public Vector2 PartD;

    /// <summary>
    /// FixedUpdate checks isFadingIn before isFadingOut, so when both are set only the fade-in
    /// runs.
    /// </summary>
    [SerializeField] public bool isFadingIn = false;
    [SerializeField] public bool isFadingOut = false;

    [SerializeField] public Camera ScreenshotCamera;

    /// <summary>
    /// Start and PlaceOnScreen use this as a local position, while FreezeScreen and BlurScreen
    /// assign it as a world position.
    /// </summary>
    [SerializeField] public Vector3 MainCenterPosition = new Vector3(0, -0.05f, -0.08f);

    //PRIVATE//
    private MaterialPropertyBlock matPropBlock;
    private MeshRenderer meshRend;

    //METHODS//
    private void Start()
    {
        singleton = this;

        // The quad's corners are the game camera's viewport corners turned into world space and
        // flattened to z = 0.
        Vector3 bottomLeft = WordsController.GameCamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = WordsController.GameCamera.ViewportToWorldPoint(new Vector3(1, 1, 0));

        bottomLeft.z = 0;
        topRight.z = 0;

        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[4];

        vertices[0] = bottomLeft;
        vertices[1] = new Vector3(topRight.x, bottomLeft.y, 0);
        vertices[2] = new Vector3(bottomLeft.x, topRight.y, 0);
        vertices[3] = topRight;

        Vector2[] uvs = new Vector2[vertices.Length];
        uvs[0] = PartA;
        uvs[1] = PartB;
        uvs[2] = PartC;
        uvs[3] = PartD;

        // Two triangles, 0-1-2 and 3-2-1, share the 1-2 diagonal and together cover the whole
        // rectangle.
        int[] triangles = new int[] { 0, 1, 2, 3, 2, 1 };

        Vector3[] normals = new Vector3[vertices.Length];
        for (int i = 0; i < normals.Length; i++)
            normals[i] = Vector3.forward;

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.normals = normals;

        GetComponent<MeshFilter>().mesh = mesh;

        meshRend = gameObject.GetComponent<MeshRenderer>();
        meshRend.sortingLayerName = "UI";
        meshRend.sortingOrder = 40;

        transform.localPosition = MainCenterPosition;
        transform.localEulerAngles = new Vector3(0, 180, 0);

        // Grows the quad by 1% about the object's origin; every capture method sets the same scale
        // again, which undoes the shrink from FreezeAndPulseOut.
        transform.localScale = Vector3.one * 1.01f;

        // Both textures take the main camera's pixel size, so the ReadPixels rectangle, taken from
        // the render texture's size, fits TargetTexture exactly; the render texture also gets a
        // 32-bit depth buffer.
        renderTex = new RenderTexture(mainCam.pixelWidth, mainCam.pixelHeight, 32);
        TargetTexture = new Texture2D(mainCam.pixelWidth, mainCam.pixelHeight);

        ScreenshotCamera.targetTexture = renderTex;

        matPropBlock = new MaterialPropertyBlock();

        // The quad starts parked away until one of the capture methods is called.
        PlaceOffScreen();
    }
    private void OnDestroy()
    {
        // The textures and the mesh made in Start go with the object.
        Destroy(renderTex);
        Destroy(TargetTexture);
        Destroy(GetComponent<MeshFilter>().mesh);
    }
    private void FixedUpdate()
    {
        if (isFadingIn)
        {
            // Fade moves 1.5 per second, so 0 to 1 takes about 0.67 s; with a 0.02 s fixed step,
            // each tick adds 0.03 and MoveTowards clamps the 34th tick to exactly 1, which the
            // equality test below depends on.
            float targetFade = matPropBlock.GetFloat("_Fade");
            targetFade = Mathf.MoveTowards(targetFade, 1, Time.fixedDeltaTime * 1.5f);

            matPropBlock.SetFloat("_Fade", targetFade);

            meshRend.SetPropertyBlock(matPropBlock);

            if (targetFade == 1)
            {
                isFadingIn = false;
            }
        }
        else if (isFadingOut)
        {
            float targetFade = matPropBlock.GetFloat("_Fade");
            targetFade = Mathf.MoveTowards(targetFade, 0, Time.fixedDeltaTime * 1.5f);

            matPropBlock.SetFloat("_Fade", targetFade);

            meshRend.SetPropertyBlock(matPropBlock);

            if (targetFade <= 0)
            {
                isFadingOut = false;

                //make sure we set up the screen off before we complete
                PlaceOffScreen();
            }
        }
    }

    public void FreezeScreen()
    {
        isFadingIn = false;
        isFadingOut = false;

        transform.localScale = Vector3.one * 1.01f;

        // The quad is parked before the copy, given the solid material and full fade, and then
        // brought to MainCenterPosition and shown.
        PlaceOffScreen();

        targetMat = SolidMat;
        meshRend.material = targetMat;

        // ReadPixels copies from RenderTexture.active, so the screenshot camera's target is made
        // active first; Apply then uploads the copied pixels so the material can sample them.
        RenderTexture.active = ScreenshotCamera.targetTexture;
        TargetTexture.ReadPixels(new Rect(0, 0, ScreenshotCamera.targetTexture.width, ScreenshotCamera.targetTexture.height), 0, 0);
        TargetTexture.Apply();

        matPropBlock.SetTexture("_MainTex", TargetTexture);
        matPropBlock.SetFloat("_Fade", 1);

        meshRend.SetPropertyBlock(matPropBlock);

        transform.position = MainCenterPosition;

        gameObject.SetActive(true);
    }

    public void BlurScreen()
    {
        isFadingIn = false;
        isFadingOut = false;

        transform.localScale = Vector3.one * 1.01f;

        // Same copy as in FreezeScreen, but the blur material is used and the image starts at fade
        // 0.
        PlaceOnScreen();

        targetMat = BlurFadeMat;
        meshRend.material = targetMat;

        RenderTexture.active = ScreenshotCamera.targetTexture;
        TargetTexture.ReadPixels(new Rect(0, 0, ScreenshotCamera.targetTexture.width, ScreenshotCamera.targetTexture.height), 0, 0);
        TargetTexture.Apply();

        matPropBlock.SetTexture("_MainTex", TargetTexture);
        matPropBlock.SetFloat("_Fade", 0);

        meshRend.SetPropertyBlock(matPropBlock);

        // Set only after the property block holds fade 0, so the first FixedUpdate tick starts
        // from zero.
        isFadingIn = true;

        transform.position = MainCenterPosition;

        gameObject.SetActive(true);
    }

    public void FreezeAndPulseOut()
    {
        StartCoroutine(PerformFreezeAndPulseOut());
    }
    /// <summary>
    /// Reuses FreezeScreen for the capture, then moves the quad back in place and swaps to the blur
    /// material with blur 0 and full fade; the property block keeps the captured texture across the
    /// material swap.
    /// </summary>
    private IEnumerator PerformFreezeAndPulseOut()
    {
        transform.localScale = Vector3.one * 1.01f;

        FreezeScreen();
        PlaceOnScreen();

        matPropBlock.SetFloat("_Fade", 1);
        matPropBlock.SetFloat("_BlurAmount", 0);

        meshRend.SetPropertyBlock(matPropBlock);

        targetMat = BlurFadeMat;
        meshRend.material = targetMat;

        Hashtable tweenHash = new Hashtable();
        tweenHash.Add("scale", Vector3.one * 0.5f);
        tweenHash.Add("time", 1f);
        tweenHash.Add("easetype", iTween.EaseType.easeInBack);

        // iTween shrinks the quad to half size over one second with a back-ease. The fade to black
        // starts 0.25 s in, while the shrink is still running, and asks for no callback.
        iTween.ScaleTo(gameObject, tweenHash);

        yield return new WaitForSeconds(0.25f);

        TransitionController.singleton.DoTransition_FadeToBlack(null, string.Empty);
    }

    public void FadeOut()
    {
        // isFadingIn is cleared because FixedUpdate would otherwise keep running the fade-in
        // branch and never reach the fade-out one.
        isFadingIn = false;
        isFadingOut = true;
    }

    public void PlaceOffScreen()
    {
        // Parks the quad at world (15, 15, 15), the spot this class uses as off screen.
        transform.position = Vector3.one * 15;
    }

    public void PlaceOnScreen()
    {
        transform.localPosition = MainCenterPosition;
    }
}
