using net.galvevel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test scene that sets up the camera and puts circular images loaded from disk into three
/// RawImages.
/// </summary>
public class Test_LoadImage : MonoBehaviour
{
    public GameObject GO_image1, GO_image2, GO_image3;

    // Start is called before the first frame update
    void Start()
    {
        Camera.main.orthographic = true;
        Camera.main.orthographicSize = 5.0f;   // عدل هذه القيمة حسب الحاجة
        Camera.main.nearClipPlane = 0.1f;
        Camera.main.farClipPlane = 20f;
        Camera.main.aspect = 1f * Screen.width / Screen.height;// العرض/الارتفاع

        Camera.main.clearFlags = CameraClearFlags.SolidColor;
        Camera.main.backgroundColor = Color.black; // خلفية سوداء

        // إعداد الكاميرا لتعمل ضمن Screen Space
        Camera.main.orthographic = true;
        // This overrides the 5.0 size set above. Half the screen height makes one world unit equal
        // one pixel, so 1920 pixels high gives a size of 960.
        Camera.main.orthographicSize = Screen.height / 2f; // اجعل حجم الكاميرا متناسب مع ارتفاع الشاشة

        // تحريك الكاميرا إلى منتصف الشاشة
        Camera.main.transform.position = new Vector3(0, 0, -10);

        LoadSpriteFromImageFile("Marwen", GO_image1);
        LoadSpriteFromImageFile("Dog", GO_image2);
        LoadSpriteFromImageFile("Jules", GO_image3);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Loads the first file in dataPath/UData whose name starts with filename and applies it to the
    /// RawImage through a circular-crop material. It returns null on every path, so callers get no
    /// Sprite back.
    /// </summary>
    public static Sprite LoadSpriteFromImageFile(string filename, GameObject gameObject)
    {
        string directoryPath = System.IO.Path.Combine(Application.dataPath, "UData");

        Log.w("Path=" + directoryPath, 2);
        // تأكد من وجود المجلد
        if (!System.IO.Directory.Exists(directoryPath))
        {
            Log.w("Image directory not found: " + directoryPath, 5);
            return null;
        }

        // The pattern is a prefix match, so "Dog" also matches files such as "Dogs.png". The first
        // match returned by the file system is the one used.
        string[] imageFiles = System.IO.Directory.GetFiles(directoryPath, filename + "*.*");
        if (imageFiles.Length == 0)
        {
            Log.w("Image file not found: " + filename, 5);
            return null;
        }

        byte[] fileData = System.IO.File.ReadAllBytes(imageFiles[0]);
        // LoadImage resizes the 2x2 placeholder texture to the real image size.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(fileData); // يدعم PNG و JPG

        Log.w("Texture Loaded width=" + texture.width + "  height=" + texture.height, 1);

        Debug.Log("Texture loaded: " + texture);
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        // Shader.Find returns null if "Custom/CircularImage" is not included in the build, and the
        // Material constructor then throws.
        Material circularMaterial = new Material(Shader.Find("Custom/CircularImage"));
        circularMaterial.SetTexture("_MainTex", texture);
        circularMaterial.SetFloat("_Radius", 0.5f); // Make sure your shader has this property
                                                    // Assign the shader material
        rawImage.material = circularMaterial;

        return null;
    }
}
