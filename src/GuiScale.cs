/*
 * Rescales every child GUITexture and GUIText once at start, from an 800x480 layout to the real
 * screen size.
 */
using UnityEngine;

/// 分辨率适配代码
public class GuiScale : MonoBehaviour{
 private int idx;
 void Start () {
  const int scaleWidth = 800;
  const int scaleHight = 480;
  // At 1600x960 both factors are 2, so an inset 100 wide becomes 200 wide.
  float scaleX = (float)Screen.width / scaleWidth;
  float scaleY = (float)Screen.height / scaleHight;
  GUITexture[] textures = gameObject.GetComponentsInChildren<GUITexture>();
  foreach (GUITexture guiTexture in textures) {
   float newX = guiTexture.pixelInset.x * scaleX;
   float newY = guiTexture.pixelInset.y * scaleY;
   float newWidth = guiTexture.pixelInset.width * scaleX;
   float newHeight = guiTexture.pixelInset.height * scaleY;
   guiTexture.pixelInset = new Rect(newX, newY, newWidth, newHeight);
  }
  GUIText[] texts = gameObject.GetComponentsInChildren<GUIText>( );
  foreach (GUIText guiText in texts) {
   float newX = guiText.pixelOffset.x * scaleX;
   float newY = guiText.pixelOffset.y * scaleY;
   guiText.pixelOffset = new Vector2(newX, newY);
   // Font size follows only the horizontal factor and is floored, so size 20 at scaleX 0.9 becomes
   // 18.
   guiText.fontSize = Mathf.FloorToInt(guiText.fontSize * scaleX);
  }
 }
}
