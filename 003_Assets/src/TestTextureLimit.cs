/*
 * Stress-tests texture and managed memory at runtime. It loads a PNG from StreamingAssets, shrinks
 * it on the GPU when wider than 2048, and shows it on the quad's renderer while Update spins this
 * object. OnGUI reports device limits, memory counters and the scaling time. Its buttons clone the
 * quad with a new 4096x4096 texture, allocate managed char arrays, or destroy the oldest clone.
 * The first Application.lowMemory event records the texture memory in use as a ceiling. After
 * that, new textures are allowed only while they fit under it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestTextureLimit : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Text text;

    [SerializeField] private GameObject quad;

    GUIStyle style = new GUIStyle();
    private Renderer renderer;
    private Texture2D texture;
    /// <summary>
    /// Time taken by the last ScaleTexture call, shown by Update and OnGUI. It stays zero when no
    /// scaling happened.
    /// </summary>
    private System.TimeSpan ts;

    int rowHeight = 40;
    int rowOffset = 45;
    /// <summary>
    /// Clones created by the Create Object button, oldest first.
    /// </summary>
    List<GameObject> gameObjectList = new List<GameObject>();
    /// <summary>
    /// Arrays held here stay reachable, so the garbage collector cannot reclaim them.
    /// </summary>
    List<char[]> dataList = new List<char[]>();
    /// <summary>
    /// Texture memory in use at the first low-memory event. Zero means no event yet, and
    /// CanCreateTexture then allows everything.
    /// </summary>
    private ulong textureMemoryLimit = 0;

    void Awake()
    {
        // quad must be assigned. The renderer is searched on quad and its children, and receives
        // the loaded texture.
        renderer = quad.GetComponentInChildren<Renderer>();

    }

    // Use this for initialization
    void Start()
    {
        // OnLowMemory needs this subscription to record the ceiling.
        Application.lowMemory += OnLowMemory;

        style.fontSize = 12;
        style.normal.textColor = Color.red;
        // These replace the 40/45 field defaults before the first OnGUI. rowOffset is 2 pixels
        // larger than rowHeight, which leaves a gap between rows.
        rowHeight = 20;
        rowOffset = 22;

        StartCoroutine(LoadImage());
    }

    void CreateImage()
    {
        texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        texture.SetPixel(0, 0, new Color(1, 1, 1, 0.5f));
        texture.SetPixel(1, 0, Color.clear);
        texture.SetPixel(0, 1, Color.white);
        texture.SetPixel(1, 1, Color.black);
        texture.Apply();
    }

    IEnumerator LoadImage()
    {
        string imagePath = System.IO.Path.Combine(Application.streamingAssetsPath, "stonewall.png");
        Debug.Log(imagePath);

        // The texture is non-null from this point, so Update starts assigning it before loading
        // finishes. LoadImage later resizes it to the PNG's size.
        texture = new Texture2D(2, 2); // create an empty Texture
        byte[] pngBytes;

        // if URL
        if (imagePath.Contains("://") || imagePath.Contains(":///"))
        {
            UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(imagePath);
            yield return www.SendWebRequest();

            pngBytes = www.downloadHandler.data; // load the image
        }
        else // file path
        {
            pngBytes = System.IO.File.ReadAllBytes(imagePath); // load the image
        }

        // LoadImage returns false when the bytes cannot be decoded, and the coroutine then ends
        // without scaling.
        if (!texture.LoadImage(pngBytes)) // LoadImage
        {
            Debug.LogError("Load image failed.");
            yield break;
        }

        float maxTextureSize = 2048;

        // texture can be resized only.
        if (texture.width > maxTextureSize)
        {
            // The aspect ratio is kept. For example, 4096x3072 gives ratio 0.5, which scales to
            // 2048x1536. Widths of 2048 or less are left as they are.
            float ratio = maxTextureSize / texture.width;
            texture = ScaleTexture(texture, (int)(texture.width * ratio), (int)(texture.height * ratio));

        }

        // pngBytes.Length is the size of the file read, not of the decoded texture.
        Debug.Log("texture size=" + pngBytes.Length + " width=" + texture.width + " height=" + texture.height);

    }

    void Update()
    {

        if (null != texture)
        {
            // The texture is reassigned every frame, so the replacement from ScaleTexture shows up
            // without further wiring.
            renderer.material.mainTexture = texture;

            if (null != text)
            {
                text.text = ts.TotalMilliseconds + "ms";
            }



        }

        // Rotates 30 degrees per second around z, independent of frame rate.
        transform.Rotate(new Vector3(0, 0, 30) * Time.deltaTime);
    }

    /// <summary>
    /// Scales on the GPU by blitting into a RenderTexture of the target size, then reads the pixels
    /// back into a new texture. The source texture is destroyed, so callers must keep only the
    /// returned texture.
    /// </summary>
    private Texture2D ScaleTexture(Texture2D source, float targetWidth, float targetHeight)
    {
        Texture2D result = new Texture2D((int)targetWidth, (int)targetHeight, source.format, false);

        float incX = (1.0f / targetWidth);
        float incY = (1.0f / targetHeight);

        System.Diagnostics.Stopwatch sw = null;

        sw = new System.Diagnostics.Stopwatch();
        sw.Start();


        RenderTexture rt = new RenderTexture((int)targetWidth, (int)targetHeight, 24); // Never use 16F for rt.
        rt.name = "TestTextureLimit.rt";
        // ReadPixels copies from RenderTexture.active, so rt has to be active before the read.
        RenderTexture.active = rt;
        Graphics.Blit(source, rt);
        Texture2D result2 = new Texture2D((int)targetWidth, (int)targetHeight);
        result2.ReadPixels(new Rect(0, 0, (int)targetWidth, (int)targetHeight), 0, 0);
        result2.Apply();

        GameObject.Destroy(rt);

        GameObject.Destroy(source);

        sw.Stop();
        // The stored time covers the blit, the readback and the destruction of both textures.
        ts = sw.Elapsed;

        return result2;
    }

    void OnGUI()
    {
        int y = 10;
        GUI.Label(new Rect(10, y, 1500, rowHeight), "SystemInfo.maxTextureSize=" + SystemInfo.maxTextureSize, style);
        y += rowOffset;
        GUI.Label(new Rect(10, y, 1500, rowHeight), "SystemInfo.graphicsMemorySize=" + SystemInfo.graphicsMemorySize + "mb", style); 
        y += rowOffset;
        GUI.Label(new Rect(10, y, 1500, rowHeight), "Texture.totalTextureMemory=" + Texture.totalTextureMemory, style);
        y += rowOffset;
        // Integer division by 1,048,576 truncates to whole MB; the line above prints raw bytes.
        GUI.Label(new Rect(10, y, 1500, rowHeight), "Texture.currentTextureMemory=" + Texture.currentTextureMemory / (1024 * 1024) + "mb", style);
        y += rowOffset;
        GUI.Label(new Rect(10, y, 1500, rowHeight), "Texture.width=" + texture.width, style);
        y += rowOffset;
        GUI.Label(new Rect(10, y, 1500, rowHeight), "TotalMilliseconds=" + ts.TotalMilliseconds + "ms", style);
        y += rowOffset;

        GUI.Label(new Rect(10, y, 1500, rowHeight), "Number object=" + gameObjectList.Count, style);
        y += rowOffset;

        GUI.Label(new Rect(10, y, 1500, rowHeight), "alloc men=" + GetAllocMemInMb() + "mb", style);
        y += rowOffset;
        GUI.Label(new Rect(10, y, 1500, rowHeight), "availSystemMemorySizeInMB=" + VRMeeting.MemoryStatusManager.Instance.AvailSystemMemorySize + "mb", style);
        y += rowOffset;

        // 64 MB equals one 4096x4096 ARGB32 texture without mipmaps: 4096 × 4096 × 4 = 67,108,864
        // bytes.
        bool bCreateObjectEnable = CanCreateTexture(64 * 1024 * 1024);
        if (GUI.Button(new Rect(10, y, 150, rowHeight * 2), bCreateObjectEnable ? "Create Object":"Cannot Create Object"))
        {
            if (bCreateObjectEnable)
            {
                Texture2D texture =  new Texture2D(4096, 4096, TextureFormat.ARGB32, false);

                if (null != texture)
                {
                    // Each clone sits at the original quad's pose and gets its own new texture.
                    GameObject go = Instantiate(quad, quad.transform.position, quad.transform.rotation);

                    go.GetComponent<Renderer>().material.mainTexture = texture;

                    gameObjectList.Add(go);
                } 
            }
        }
        y += rowOffset * 2;
        if (GUI.Button(new Rect(10, y, 150, rowHeight * 2), "Alloc memory"))
        {
            // Each click adds 8 arrays of 4,194,304 chars, which GetAllocMemInMb reports as 32
            // more.
            for(int i = 0; i< 8; i++)
            {
                char[] data = new char[16 * 1024 * 1024 / 4];
                dataList.Add(data);
                
            }
        }
        y += rowOffset * 2;
        if (GUI.Button(new Rect(10, y, 150, rowHeight * 2), "Destroy Object"))
        {
            if(gameObjectList.Count > 0)
            {

                // Clones are removed oldest first.
                GameObject go = gameObjectList[0];
                gameObjectList.RemoveAt(0);
                GameObject.Destroy(go);

                if(Texture.currentTextureMemory < textureMemoryLimit * 0.75f)
                {
                    bCreateObjectEnable = true;
                }
            }            
        }

    }

    /// <summary>
    /// Example: with a 500 MB ceiling and 450 MB in use, asking for 64 MB gives 514 MB, which is
    /// not below 500, so it returns false.
    /// </summary>
    private bool CanCreateTexture(ulong size)
    {
        if(textureMemoryLimit == 0)
        {
            return true;
        }
        return (Texture.currentTextureMemory + size < textureMemoryLimit);
    }

    void OnLowMemory()
    {
        // Only the first event sets the ceiling; later events leave it unchanged.
        if (textureMemoryLimit == 0)
        {
            textureMemoryLimit = Texture.currentTextureMemory;
        }
    }

    /// <summary>
    /// Adds up the element counts (Length) of all held arrays, then integer-divides by 1,048,576.
    /// </summary>
    private int GetAllocMemInMb()
    {
        int memInByte = 0;
        foreach(char[] data in dataList)
        {
            memInByte += data.Length;
        }

        return memInByte / (1024 * 1024);
    }

}
