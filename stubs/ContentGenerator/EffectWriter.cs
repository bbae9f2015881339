// Stands in for the effect compiler of the missing content pipeline: packs the hand-written GLSL of the
// placeholder billboard shaders (Shaders/) into a MonoGame 3.8.1 OpenGL effect (MGFX version 10), the
// bytes that EffectReader passes to new Effect(device, bytes).
using System.IO;
using System.Text;

namespace ContentGenerator
{
    /// <summary>
    /// Builds the two billboard effects: one technique, one pass, a vertex and a pixel shader, and the
    /// parameters the game sets. Every parameter is one entry of a GLSL uniform array of vec4 registers.
    /// </summary>
    static class EffectWriter
    {
        const int Signature = 0x5846474D;   // "MGFX"
        const byte Version = 10;
        const byte OpenGLProfile = 0;

        // MonoGame's EffectParameterClass and EffectParameterType numbers.
        const byte Scalar = 0, Vector = 1, Matrix = 2, Object = 3;
        const byte Bool = 1, Single = 3, Texture2D = 7;

        // VertexElementUsage numbers.
        const byte Position = 0, TextureCoordinate = 2;

        /// <summary>
        /// Parameters in index order: name, class, type, rows, columns. rotation is only in the hero effect.
        /// </summary>
        static readonly (string Name, byte Class, byte Type, byte Rows, byte Columns)[] Parameters =
        {
            ("BillboardTexture", Object, Texture2D, 0, 0),
            ("ViewMatrix", Matrix, Single, 4, 4),
            ("ProjectionMatrix", Matrix, Single, 4, 4),
            ("Size", Vector, Single, 1, 2),
            ("Up", Vector, Single, 1, 3),
            ("Right", Vector, Single, 1, 3),
            ("BBAlpha", Scalar, Single, 1, 1),
            ("AlphaTest", Scalar, Bool, 1, 1),
            ("AlphaTestGreater", Scalar, Bool, 1, 1),
            ("rotation", Vector, Single, 1, 3),
        };

        /// <summary>
        /// Returns the MGFX bytes of a billboard effect. The vertex shader reads vs_uniforms_vec4
        /// (ViewMatrix 0-3, ProjectionMatrix 4-7, Size 8, Up 9, Right 10, rotation 11 when withRotation),
        /// vs_v0 (POSITION0) and vs_v1 (TEXCOORD0); the pixel shader reads ps_uniforms_vec4 (BBAlpha 0,
        /// AlphaTest 1, AlphaTestGreater 2) and the sampler ps_s0 (BillboardTexture).
        /// </summary>
        public static byte[] Build(string vertexGlsl, string fragmentGlsl, bool withRotation)
        {
            int count = withRotation ? Parameters.Length : Parameters.Length - 1;
            var body = new MemoryStream();
            var w = new BinaryWriter(body);

            // Constant buffers, named after the uniform arrays they are uploaded to.
            w.Write(2);
            WriteBuffer(w, "vs_uniforms_vec4", withRotation ? new[] { 1, 2, 3, 4, 5, 9 } : new[] { 1, 2, 3, 4, 5 });
            WriteBuffer(w, "ps_uniforms_vec4", new[] { 6, 7, 8 });

            // Shaders: 0 vertex (buffer 0, two attributes), 1 pixel (buffer 1, one sampler).
            w.Write(2);
            WriteCode(w, true, vertexGlsl);
            w.Write((byte)0);       // samplers
            w.Write((byte)1);       // constant buffers: 0
            w.Write((byte)0);
            w.Write((byte)2);       // attributes
            WriteAttribute(w, "vs_v0", Position);
            WriteAttribute(w, "vs_v1", TextureCoordinate);

            WriteCode(w, false, fragmentGlsl);
            w.Write((byte)1);       // samplers
            w.Write((byte)0);       // Sampler2D
            w.Write((byte)0);       // texture slot
            w.Write((byte)0);       // sampler slot
            w.Write(false);         // no sampler state of its own: the device's is used
            w.Write("ps_s0");
            w.Write((byte)0);       // parameter BillboardTexture
            w.Write((byte)1);       // constant buffers: 1
            w.Write((byte)1);
            w.Write((byte)0);       // attributes

            w.Write(count);
            for (int i = 0; i < count; i++)
            {
                var p = Parameters[i];
                w.Write(p.Class);
                w.Write(p.Type);
                w.Write(p.Name);
                w.Write("");        // semantic
                w.Write(0);         // annotations
                w.Write(p.Rows);
                w.Write(p.Columns);
                w.Write(0);         // elements
                w.Write(0);         // structure members
                for (int j = 0; j < p.Rows * p.Columns; j++)
                {
                    w.Write(0f);
                }
            }

            // One technique with one pass, no render states of its own.
            w.Write(1);
            w.Write("Billboard");
            w.Write(0);             // annotations
            w.Write(1);
            w.Write("P0");
            w.Write(0);             // annotations
            w.Write(0);             // vertex shader
            w.Write(1);             // pixel shader
            w.Write(false);         // blend, depth-stencil and rasterizer states
            w.Write(false);
            w.Write(false);
            w.Write(Signature);     // Effect checks it follows the last technique
            w.Flush();

            byte[] bodyBytes = body.ToArray();
            var file = new MemoryStream();
            var h = new BinaryWriter(file);
            h.Write(Signature);
            h.Write(Version);
            h.Write(OpenGLProfile);
            // The device caches effects by this key, so each distinct effect needs its own.
            h.Write(Hash(bodyBytes));
            h.Write(bodyBytes);
            h.Flush();
            return file.ToArray();
        }

        /// <summary>
        /// A constant buffer holding the given parameters one after another, a matrix taking four
        /// 16-byte registers and anything else one.
        /// </summary>
        static void WriteBuffer(BinaryWriter w, string name, int[] parameters)
        {
            int size = 0;
            foreach (int index in parameters)
            {
                size += Parameters[index].Class == Matrix ? 64 : 16;
            }
            w.Write(name);
            w.Write((short)size);
            w.Write(parameters.Length);
            int offset = 0;
            foreach (int index in parameters)
            {
                w.Write(index);
                w.Write((ushort)offset);
                offset += Parameters[index].Class == Matrix ? 64 : 16;
            }
        }

        static void WriteCode(BinaryWriter w, bool isVertex, string glsl)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            w.Write(isVertex);
            w.Write(code.Length);
            w.Write(code);
        }

        static void WriteAttribute(BinaryWriter w, string name, byte usage)
        {
            w.Write(name);
            w.Write(usage);
            w.Write((byte)0);       // usage index
            w.Write((short)0);      // location, looked up when the program links
        }

        /// <summary>
        /// FNV-1a over the effect body, as MonoGame hashes its own data.
        /// </summary>
        static int Hash(byte[] data)
        {
            uint hash = 2166136261;
            foreach (byte b in data)
            {
                hash = (hash ^ b) * 16777619;
            }
            return (int)hash;
        }
    }
}
