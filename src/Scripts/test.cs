/*
 * A test behaviour wires a button to a coroutine that downloads an Ogg clip over HTTP and plays it
 * on the assigned audio source once the download finishes. It also holds a static helper that
 * renders text as QR-code pixels with ZXing, and a coroutine that plays a clip bundled under
 * Resources instead of fetching one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class test : MonoBehaviour
{
    public Button bTest;
    public Text tTest;
    public AudioSource aWord;
    public GameObject sA;
    public Image iQcode;

    private Texture2D encoded;
    private string Lastresult;

    private int sec;
    private int Fixedsec;
    
    private static Color32[] Encode(string textForEncoding, int width, int height)
    {
        var writer = new ZXing.BarcodeWriter
        {
            Format = ZXing.BarcodeFormat.QR_CODE,
            Options = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    } 

    int GetId()
    {
        return 100;
    }
    // Use this for initialization
    void Start() {
        bTest.onClick.AddListener(OnTestClick);
    }

    void OnTestClick() {
        // Starting by name means the coroutine can also be stopped by that name.
        this.StartCoroutine("Test");
    }

    IEnumerator Test() {
        Debug.Log("1");
        Debug.Log("2");
        WWW www = new WWW("http://media.example/test/1_800.ogg");
        // Yielding the WWW suspends until the request completes, so GetAudioClip below reads a
        // finished download.
        yield return www;
       
        aWord.clip = www.GetAudioClip();
        aWord.Play();
    }

    private IEnumerator LoadAudioFromNet(string url)
    {
        aWord.clip = Resources.Load<AudioClip>("audio/bridget/char/a");
        aWord.Play();
        yield break;
    }

    // Update is called once per frame
    void Update() { }

    void FixedUpdate() {
    }
}
