/*
 * Pixelates the camera image. Each frame is copied into a temporary texture w pixels wide, with h
 * matched to the camera's aspect ratio. It is then stretched back with point filtering so the
 * pixels stay hard-edged.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/PixelBoy")]

public class PixelBoy : MonoBehaviour
{
    public int w = 720;
    public int h;
    public Camera cam;

    protected void Start (){
        cam = GetComponent<Camera>();
    }

    void Update(){
        float ratio = (float)cam.pixelHeight / cam.pixelWidth;

        // For a 1920x1080 camera the ratio is 0.5625, so h becomes 405.
        h = Mathf.RoundToInt(w * ratio);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination){
        source.filterMode = FilterMode.Point;
        
        RenderTexture buffer = RenderTexture.GetTemporary(w, h, -1);
    
        buffer.filterMode = FilterMode.Point;
        
        Graphics.Blit(source, buffer);
        Graphics.Blit(buffer, destination);
        
        RenderTexture.ReleaseTemporary(buffer);
   }
}
