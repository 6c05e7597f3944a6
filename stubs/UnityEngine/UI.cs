// Stand-in for the Unity engine, written from how the game's scripts call it: the UI graphics and
// the mesh that a mesh effect works on. Nothing is drawn; the mesh is kept for reading.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class TextGenerator
    {
        public int fontSizeUsedForBestFit;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> output)
        {
            output.Clear();
            output.AddRange(stream);
        }

        public void Clear() => stream.Clear();

        public void AddUIVertexTriangleStream(List<UIVertex> verts) => stream.AddRange(verts);
    }

    public class Graphic : MonoBehaviour
    {
        /// <summary>
        /// The triangles built at the last SetVerticesDirty, after every mesh effect.
        /// </summary>
        public List<UIVertex> mesh { get; private set; } = new List<UIVertex>();

        public void SetVerticesDirty()
        {
            var helper = new VertexHelper();
            OnPopulateMesh(helper);
            foreach (BaseMeshEffect effect in gameObject.GetComponents<BaseMeshEffect>())
            {
                if (effect.IsActive()) effect.ModifyMesh(helper);
            }
            mesh = new List<UIVertex>();
            helper.GetUIVertexStream(mesh);
        }

        protected virtual void OnPopulateMesh(VertexHelper helper) { }
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        private static readonly int[] cornerX = { 0, 0, 1, 1, 1, 0 }, cornerY = { 0, 1, 1, 1, 0, 0 };

        private string content = "";
        public Font font;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
        public TextGenerator cachedTextGenerator = new TextGenerator();

        public string text
        {
            get => content;
            set
            {
                content = value;
                SetVerticesDirty();
            }
        }

        // Two white triangles for each character, one unit apart.
        protected override void OnPopulateMesh(VertexHelper helper)
        {
            var verts = new List<UIVertex>();
            for (int i = 0; i < content.Length; i++)
            {
                for (int corner = 0; corner < 6; corner++)
                {
                    verts.Add(new UIVertex { position = new Vector3(i + cornerX[corner], cornerY[corner], 0), color = new Color32(255, 255, 255, 255) });
                }
            }
            helper.AddUIVertexTriangleStream(verts);
        }
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();

        public virtual bool IsActive() => isActiveAndEnabled;

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
