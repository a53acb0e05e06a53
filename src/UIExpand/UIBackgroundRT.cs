/*
 * Replaces the live scene behind a menu with a blurred still of it. On Awake the component hides
 * its RawImage and calls SetBG1. SetBG1 renders the object named "Main Camera" once into a small
 * RenderTexture and copies that into a Texture2D. It then averages each pixel's neighbours, turns
 * the camera off and shows the result in the RawImage. SetBG2 instead starts a coroutine that
 * fills the same screenShot field from a screen grab at the end of the frame and shows it.
 * OnDestroy turns the camera back on and frees the textures this component holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UIExpand
{
    /// <summary>
    /// 选择界面背景图
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class UIBackgroundRT : MonoBehaviour 
	{
        [HideInInspector]
        public RectTransform rectTransform;
        private Camera cam;
        private RawImage img;

        private RenderTexture rtt;
        private Texture2D screenShot;

        #region 公用方法
        /// <summary>
        /// Awake calls SetBG1 straight away, so a RawImage on this object and an object named "Main
        /// Camera" must already exist when this component wakes. Because of ExecuteInEditMode this
        /// also runs in the editor.
        /// </summary>
        void Awake() 
        {
            rectTransform = GetComponent<RectTransform>();
            img = rectTransform.GetComponent<RawImage>();
            img.enabled = false;
            SetBG1();
        }

        public void SetBG1()
        {
            // The camera is looked up by name on every call. If no active object has that name,
            // GetComponent is called on null and throws.
            cam = GameObject.Find("Main Camera").GetComponent<Camera>();

            // Any texture left from an earlier call is released before a new one is made.
            if (rtt != null)
            {
                rtt.Release();
                rtt = null;
            }
            //可做屏幕截取 为了图片模糊 做算法缩放
            int width = 160;
            // This is a 16:9 size, so the blur loop below visits only 160*90 = 14,400 pixels.
            int height = 90;
            // The depth argument given here is replaced by the 24-bit depth buffer set on the next
            // line.
            rtt = new RenderTexture(width, height, 1);
            rtt.depth = 24;
            cam.targetTexture = rtt;
            // Draws one frame into rtt on demand, outside the normal render loop.
            cam.Render();

            Rect rect = new Rect(0, 0, width, height);
            // Destroying the earlier screenshot keeps repeated calls from piling up textures.
            if (screenShot != null)
            {
                Destroy(screenShot);
            }
            screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            // ReadPixels copies from whichever render texture is active, so rtt must be made
            // active first.
            RenderTexture.active = rtt;
            screenShot.ReadPixels(rect, 0, 0);

            // RGB24 stores 3 bytes per pixel, row by row from y=0, so pixel (x,y) starts at
            // (y*width+x)*3. For x=5, y=2 that is (2*160+5)*3 = 975.
            var sourceBytes = screenShot.GetRawTextureData();
            int pixSize = 8;
            int r = 0, g = 0, b = 0;
            int offset = 1;
            int imgWidth = width;
            int imgHeight = height;


            Color32 pixel = new Color32();
            // Each output pixel becomes the mean of up to eight surrounding pixels, leaving out
            // the pixel itself. Neighbours outside the image are skipped, and the divisor counts
            // only the ones added.
            for (int x = 0; x < imgWidth; x++)
            {
                for (int y = 0; y < imgHeight; y++)
                {
                    // The sums and the count restart from zero for every pixel.
                    b = g = r = 0;
                    pixSize = 0;
                    if (x - offset >= 0)
                    {
                        pixSize++;
                        int pos = (y * imgWidth + (x - offset)) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    if (x + offset < imgWidth)
                    {
                        pixSize++;
                        int pos = (y * imgWidth + (x + offset)) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    if (y - offset >= 0)
                    {
                        pixSize++;
                        int pos = ((y - offset) * imgWidth + x) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    if (y + offset < imgHeight)
                    {
                        pixSize++;
                        int pos = ((y + offset) * imgWidth + x) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    // The four diagonal neighbours follow; each one needs both of its coordinates
                    // in range.
                    if (x - offset >= 0 && y - offset >= 0)
                    {
                        pixSize++;
                        int pos = ((y - offset) * imgWidth + x - offset) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    if (x + offset < imgWidth && y + offset < imgHeight)
                    {
                        pixSize++;
                        int pos = ((y + offset) * imgWidth + x + offset) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    if (x - offset >= 0 && y + offset < imgHeight)
                    {
                        pixSize++;
                        int pos = ((y + offset) * imgWidth + x - offset) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }

                    if (x + offset < imgWidth && y - offset >= 0)
                    {
                        pixSize++;
                        int pos = ((y - offset) * imgWidth + x + offset) * 3;
                        r += sourceBytes[pos];
                        g += sourceBytes[pos + 1];
                        b += sourceBytes[pos + 2];
                    }
                    // The divisor is 3 at a corner, 5 on an edge and 8 inside, so it is never zero
                    // while the image is at least 2x2. The largest sum is 8*255 = 2040, and
                    // divided by 8 it still fits a byte.
                    r /= pixSize;
                    g /= pixSize;
                    b /= pixSize;
                    pixel.r = (byte)r;
                    pixel.g = (byte)g;
                    pixel.b = (byte)b;
                    screenShot.SetPixel(x, y, pixel);
                }
            }
            // Apply uploads the changed pixels so the RawImage can show them.
            screenShot.Apply();

            cam.targetTexture = null;
            // With the main camera off, the still image stays as the background; OnDestroy turns
            // the camera back on.
            cam.enabled = false;
            RenderTexture.active = null;
            UnityEngine.Object.Destroy(rtt);

            img.enabled = true;
            img.texture = screenShot;
        }

        /// <summary>
        /// Coroutine started by SetBG2.
        /// </summary>
        IEnumerator CutImage()
        {
            // Covers a fixed 1280x720 area from the bottom-left corner of the screen.
            Rect rect = new Rect(0, 0, 1280, 720);
            if (screenShot != null)
            {
                Destroy(screenShot);
            }
            screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            // Reading the screen waits until the frame's rendering has finished.
            yield return new WaitForEndOfFrame();
            screenShot.ReadPixels(rect, 0, 0);
            Color[] colors = screenShot.GetPixels();
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = new Color(1, 0, 0, 1);
            }
            screenShot.SetPixels(colors);
            screenShot.Apply();

            img.enabled = true;
            img.texture = screenShot;

            yield return screenShot;
        }

        public void SetBG2()
        {
            StartCoroutine(CutImage());
        }

        #endregion //公用方法

        void Update() 
        {
        }

        /// <summary>
        /// Re-enables the main camera that SetBG1 switched off, then frees this component's
        /// textures.
        /// </summary>
        void OnDestroy()
        {
            if (cam != null)
            {
                cam.enabled = true;
            }
            if (rtt != null)
            {
                cam.targetTexture = null;
                rtt.Release();
                rtt = null;
            }
            if (screenShot != null)
            {
                Destroy(screenShot);
            }
        }
    }
}
