/*
 * Shows one of a preset list of sprites on the Image on the same object, and lets callers edit
 * that list. ChangeToIndex copies an entry onto the Image and can resize it to the sprite's native
 * size. ReplaceSprite and ExchangeSprite only rewrite the array, so what is shown changes only at
 * the next ChangeToIndex.
 */
using UnityEngine;
using UnityEngine.UI;


namespace UIExpand
{
    public class SpriteChanger : MonoBehaviour
    {
        public Sprite[] sprites;
        Image _image;
        public bool autoNativeSize = false;
        private void Awake()
        {
            // The Image is cached here, so ChangeToIndex does nothing visible before Awake or when
            // there is no Image.
            _image = GetComponent<Image>();
        }
        public void ChangeToIndex(int idx)
        {
            // An index outside the array is ignored, and a null entry leaves the current sprite in
            // place.
            if (idx < 0 || idx >= sprites.Length)
                return;
            if (_image != null && sprites[idx] != null)
            {
                _image.sprite = sprites[idx];
                if (autoNativeSize)
                    _image.SetNativeSize();
            }
        }
        public void ReplaceSprite(int index, Sprite sprite)
        {
            if (index < 0 || index >= sprites.Length)
                return;
            sprites[index] = sprite;
        }
        public void ExchangeSprite(int fromIdx, int toIdx)
        {
            if (fromIdx < 0 || toIdx < 0 || fromIdx >= sprites.Length || toIdx >= sprites.Length)
                return;
            // The two entries are swapped only when an Image exists and both entries are non-null.
            if (_image != null && sprites[fromIdx] != null && sprites[toIdx] != null)
            {
                Sprite sp = sprites[toIdx];
                sprites[toIdx] = sprites[fromIdx];
                sprites[fromIdx] = sp;
            }
        }
    }

}
