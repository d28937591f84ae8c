// Stand-in for Unity's Material and Shader: nothing is rendered; a material keeps its main texture.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>Every shader name is found: there is no renderer to lack one.</summary>
        public static Shader Find(string name)
        {
            return new Shader(name);
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }

        public Texture mainTexture { get; set; }
    }
}
