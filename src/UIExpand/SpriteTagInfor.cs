/*
 * Plain data holders for MixText: one keeps a quad tag's parsed attributes and its position in the
 * output text, the other the vertices, UVs and triangles of the sprite drawn for it.
 */
using System;
using UnityEngine;

namespace UIExpand
{
    // 图片tag属性信息
    [Serializable]
    public class SpriteTagInfor
    {
        public string type;
        public int spIndex;
        public int strIndex;
        public Vector2 size;
        public int len;
        public int Length;
    }

    // 绘制图片的顶点信息
    [Serializable]
    public class SpriteDrawInfor
    {
        public Vector3 textpos;
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
    }
}
