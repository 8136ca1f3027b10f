// Stand-in for Vectrosity's VectorLine: holds its points, look and a GameObject with a RectTransform; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        public List<Vector3> points3;
        public Material material;

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
        {
            points3 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
            rectTransform = new GameObject(name).AddComponent<RectTransform>();
        }

        public Texture texture { get; private set; }
        public float lineWidth { get; private set; }
        public LineType lineType { get; private set; }
        public RectTransform rectTransform { get; private set; }

        public bool active
        {
            get { return rectTransform.gameObject.activeSelf; }
            set { rectTransform.gameObject.SetActive(value); }
        }

        public void Draw3D()
        {
            // Drawing is the renderer's part; the line's points are already held in points3.
        }
    }
}
