// GlslEffectImporter and GlslEffectProcessor: build a .glfx file (GLSL shaders, parameters and techniques; the format is
// described at the top of src/Content/effect/Common.glfx) into MonoGame's OpenGL effect binary (MGFX), in place of
// MonoGame's EffectProcessor, which needs a Windows shader compiler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet.ContentPipeline
{
    /// <summary>
    /// Registered for .glfx files, with GlslEffectProcessor as the processor its output goes to by
    /// default.
    /// </summary>
    [ContentImporter(".glfx", DisplayName = "GLSL Effect Importer", DefaultProcessor = "GlslEffectProcessor")]
    public class GlslEffectImporter : ContentImporter<EffectContent>
    {
        /// <summary>
        /// Takes the file's text unchanged, because all parsing happens in Process. Identity keeps
        /// the source path that Process writes into each shader record.
        /// </summary>
        public override EffectContent Import(string filename, ContentImporterContext context)
        {
            return new EffectContent { EffectCode = File.ReadAllText(filename), Identity = new ContentIdentity(filename) };
        }
    }

    [ContentProcessor(DisplayName = "GLSL Effect Processor")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        /// <summary>
        /// Semantic prefixes a vertex shader may use for its inputs. An identifier such as
        /// POSITION0 or TEXCOORD0 (one of these prefixes plus a single digit) becomes a vertex
        /// attribute of that usage and index.
        /// </summary>
        static readonly Dictionary<string, VertexElementUsage> Usages = new Dictionary<string, VertexElementUsage> {
            { "POSITION", VertexElementUsage.Position }, { "NORMAL", VertexElementUsage.Normal },
            { "TEXCOORD", VertexElementUsage.TextureCoordinate }, { "COLOR", VertexElementUsage.Color },
            { "BLENDINDICES", VertexElementUsage.BlendIndices }, { "BLENDWEIGHT", VertexElementUsage.BlendWeight } };

        /// <summary>
        /// Works in two stages. A line scan first collects code snippets, shaders, parameters and
        /// techniques. A binary writer then emits constant buffers, shaders, parameters and
        /// techniques in that order. The header and key go in front last, because the key covers
        /// the finished body.
        /// </summary>
        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            // Each "@" line starts a section; the lines up to the next one are its GLSL.
            var code = new Dictionary<string, string>();
            // Each entry is { "@vs" or "@ps", shader name, full GLSL source }.
            var shaders = new List<string[]>();
            // Raw header tokens: "@technique", name, vertex shader name, pixel shader name, then
            // any render state names.
            var techniques = new List<string[]>();
            // Type is the part before any "[" and Count is the array length, or 0 for a plain
            // value. For example, "@param float4x4[20] Bones" gives ("Bones", "float4x4", 20).
            var pars = new List<(string Name, string Type, int Count)>();
            // Starts as a header that matches no kind, so any text before the first "@" line is
            // dropped.
            string[] head = { "" };
            var body = new StringBuilder();
            // The appended "@" line acts as one last header, so the final section is stored like
            // all the others.
            foreach (string line in (input.EffectCode + "\n@").Split('\n'))
            {
                if (!line.StartsWith("@")) { body.Append(line).Append('\n'); continue; }
                // A section is stored only when the next header arrives, using the header and body
                // gathered before it.
                if (head[0] == "@code") code[head[1]] = body.ToString();
                // A shader header lists code section names after its own name, and their text goes
                // before its body in that order. Each of those sections must appear earlier in the
                // file, or the dictionary lookup throws.
                if (head[0] == "@vs" || head[0] == "@ps")
                    shaders.Add(new[] { head[0], head[1], string.Concat(head.Skip(2).Select(c => code[c])) + body });
                if (head[0] == "@technique") techniques.Add(head);
                // "@param TYPE name1 name2 ..." declares several parameters of one type; its body
                // is not used.
                if (head[0] == "@param")
                    foreach (string name in head.Skip(2))
                        pars.Add((name, head[1].Split('[')[0], head[1].Contains('[') ? int.Parse(head[1].Split('[', ']')[1]) : 0));
                // Trim also strips a trailing carriage return from CRLF lines before the tokens
                // are split.
                head = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                body.Clear();
            }

            // One constant buffer (uniform vec4 NAME_[n]) per value parameter, in parameter order.
            var values = pars.Where(p => p.Type != "texture").ToList();
            var w = new BinaryWriter(new MemoryStream());
            w.Write(values.Count);
            // Each buffer record holds the name NAME_, the size in bytes at 16 per vec4 register,
            // a count of one parameter, that parameter's index in the full list (textures
            // included) and offset 0. A float4x4[20] gives 80 registers, which is 1280 bytes.
            foreach (var p in values)
            {
                w.Write(p.Name + "_");
                w.Write((short)(Registers(p) * 16));
                w.Write(1);
                w.Write(pars.IndexOf(p));
                w.Write((ushort)0);
            }

            // Each shader: the declarations of the parameters and vertex inputs its GLSL names, then the GLSL.
            w.Write(shaders.Count);
            foreach (string[] s in shaders)
            {
                // Every word in the source counts as a reference, so a parameter named only inside
                // a GLSL comment is still declared and bound.
                var ids = new HashSet<string>(Regex.Matches(s[2], @"\w+").Select(m => m.Value));
                var used = pars.Where(p => ids.Contains(p.Name)).ToList();
                // Only vertex shaders get attributes, and only for words made of a Usages prefix
                // plus one digit, such as NORMAL0. Lower-case words or names with two digits never
                // match.
                var inputs = ids.Select(id => Regex.Match(id, @"^([A-Z]+)(\d)$")).Where(m => s[0] == "@vs" && m.Success && Usages.ContainsKey(m.Groups[1].Value)).ToList();
                var decl = new StringBuilder();
                // Textures become sampler2D uniforms. A value parameter becomes a vec4 array plus
                // a #define, so the GLSL can use the plain name. For example, float3 LightPosition
                // gives "uniform vec4 LightPosition_[1];" and "#define LightPosition
                // LightPosition_[0].xyz".
                foreach (var p in used)
                    decl.Append(p.Type == "texture" ? $"uniform sampler2D {p.Name};\n" : $"uniform vec4 {p.Name}_[{Registers(p)}];\n#define {p.Name} {Expression(p)}\n");
                // Every attribute is declared vec4, whatever the width of the vertex element.
                foreach (var m in inputs)
                    decl.Append($"attribute vec4 {m.Value};\n");
                // The declarations go before the shader's code, so the defines are in scope
                // wherever the names are used.
                byte[] glsl = Encoding.ASCII.GetBytes(decl + s[2]);
                // The shader record holds the vertex-or-pixel flag, the source file name, the
                // section name, then the GLSL length and bytes.
                w.Write(s[0] == "@vs");
                w.Write(Path.GetFileName(input.Identity.SourceFilename));
                w.Write(s[1]);
                w.Write(glsl.Length);
                w.Write(glsl);
                var textures = used.Where(p => p.Type == "texture").ToList();
                w.Write((byte)textures.Count);
                // Each sampler gets type 0, no stored sampler state, and texture and sampler slot
                // i, in the order of this shader's used textures. The last byte links the sampler
                // to its parameter, so parameter indexes must stay below 256.
                for (int i = 0; i < textures.Count; i++)
                {
                    w.Write((byte)0);
                    w.Write((byte)i);
                    w.Write((byte)i);
                    w.Write(false);
                    w.Write(textures[i].Name);
                    w.Write((byte)pars.IndexOf(textures[i]));
                }
                // Indexes into values match buffer indexes, because each value parameter got
                // exactly one buffer above.
                var buffers = used.Where(p => p.Type != "texture").ToList();
                w.Write((byte)buffers.Count);
                foreach (var p in buffers)
                    w.Write((byte)values.IndexOf(p));
                w.Write((byte)inputs.Count);
                // Each attribute record holds the name, the usage, the usage index taken from the
                // trailing digit, and location 0.
                foreach (var m in inputs)
                {
                    w.Write(m.Value);
                    w.Write((byte)Usages[m.Groups[1].Value]);
                    w.Write(byte.Parse(m.Groups[2].Value));
                    w.Write((short)0);
                }
            }

            // Parameters are written in declaration order, which matches the indexes that buffers
            // and samplers point to.
            w.Write(pars.Count);
            foreach (var p in pars)
            {
                if (p.Type == "texture")
                    WriteParameter(w, p.Name, EffectParameterClass.Object, EffectParameterType.Texture2D, 0, 0, 0);
                else
                {
                    // The character after "float" gives the column count: "float3" gives 3 and
                    // "float4x4" gives 4.
                    int columns = p.Type == "float" ? 1 : p.Type[5] - '0';
                    // A type longer than "floatN" (float4x4) is a matrix with 4 rows. A plain
                    // float is a scalar with one column.
                    var type = p.Type == "float" ? EffectParameterClass.Scalar : p.Type.Length > 6 ? EffectParameterClass.Matrix : EffectParameterClass.Vector;
                    WriteParameter(w, p.Name, type, EffectParameterType.Single, type == EffectParameterClass.Matrix ? 4 : 1, columns, p.Count);
                }
            }

            // Techniques of one pass each, with the render states they name.
            w.Write(techniques.Count);
            foreach (string[] t in techniques)
            {
                // The technique record holds the name, no annotations, and one unnamed pass
                // without annotations. It ends with the pass's vertex and pixel shader indexes,
                // which are -1 when no shader of that kind has the named section.
                w.Write(t[1]);
                w.Write(0);
                w.Write(1);
                w.Write("");
                w.Write(0);
                w.Write(shaders.FindIndex(s => s[0] == "@vs" && s[1] == t[2]));
                w.Write(shaders.FindIndex(s => s[0] == "@ps" && s[1] == t[3]));
                // A state name such as "BlendState.AlphaBlend" is split at the dot and read by
                // reflection as a static field of that type. An unknown type or field throws here.
                var states = t.Skip(4).Select(n => typeof(BlendState).Assembly.GetType("Microsoft.Xna.Framework.Graphics." + n.Split('.')[0])
                    .GetField(n.Split('.')[1]).GetValue(null)).ToList();
                // Only the first state of each kind counts. A flag before each group says whether
                // that group is present.
                var b = states.OfType<BlendState>().FirstOrDefault();
                w.Write(b != null);
                if (b != null)
                {
                    w.Write(new[] { (byte)b.AlphaBlendFunction, (byte)b.AlphaDestinationBlend, (byte)b.AlphaSourceBlend, b.BlendFactor.R, b.BlendFactor.G,
                        b.BlendFactor.B, b.BlendFactor.A, (byte)b.ColorBlendFunction, (byte)b.ColorDestinationBlend, (byte)b.ColorSourceBlend,
                        (byte)b.ColorWriteChannels, (byte)b.ColorWriteChannels1, (byte)b.ColorWriteChannels2, (byte)b.ColorWriteChannels3 });
                    w.Write(b.MultiSampleMask);
                }
                var d = states.OfType<DepthStencilState>().FirstOrDefault();
                w.Write(d != null);
                if (d != null)
                {
                    w.Write(new[] { (byte)d.CounterClockwiseStencilDepthBufferFail, (byte)d.CounterClockwiseStencilFail,
                        (byte)d.CounterClockwiseStencilFunction, (byte)d.CounterClockwiseStencilPass });
                    w.Write(d.DepthBufferEnable);
                    w.Write((byte)d.DepthBufferFunction);
                    w.Write(d.DepthBufferWriteEnable);
                    w.Write(d.ReferenceStencil);
                    w.Write((byte)d.StencilDepthBufferFail);
                    w.Write(d.StencilEnable);
                    w.Write((byte)d.StencilFail);
                    w.Write((byte)d.StencilFunction);
                    w.Write(d.StencilMask);
                    w.Write((byte)d.StencilPass);
                    w.Write(d.StencilWriteMask);
                    w.Write(d.TwoSidedStencilMode);
                }
                var r = states.OfType<RasterizerState>().FirstOrDefault();
                w.Write(r != null);
                if (r != null)
                {
                    w.Write((byte)r.CullMode);
                    w.Write(r.DepthBias);
                    w.Write((byte)r.FillMode);
                    w.Write(r.MultiSampleAntiAlias);
                    w.Write(r.ScissorTestEnable);
                    w.Write(r.SlopeScaleDepthBias);
                }
            }
            // The body closes with the four signature bytes.
            w.Write(Encoding.ASCII.GetBytes("MGFX"));

            // Header: signature, version 11, OpenGL profile 0, and a key that identifies this effect's code.
            byte[] effect = ((MemoryStream)w.BaseStream).ToArray();
            var o = new BinaryWriter(new MemoryStream());
            o.Write(Encoding.ASCII.GetBytes("MGFX"));
            o.Write((byte)11);
            o.Write((byte)0);
            // The key is a rolling hash over the body with a multiplier of 31 and int wrap-around.
            // For example, bytes {1, 2} give 17*31+1 = 528, then 528*31+2 = 16370, so the key
            // depends on every body byte.
            o.Write(effect.Aggregate(17, (h, x) => h * 31 + x));
            o.Write(effect);
            return new CompiledEffectContent(((MemoryStream)o.BaseStream).ToArray());
        }

        // vec4 registers of a value parameter, and the GLSL that reads it from them.
        static int Registers((string Name, string Type, int Count) p)
        {
            // A float4x4 takes 4 vec4 registers and anything else takes 1, times the array length;
            // plain values count as length 1. So float4x4[20] gives 80, float3 gives 1 and
            // float[8] gives 8.
            return (p.Type == "float4x4" ? 4 : 1) * Math.Max(p.Count, 1);
        }

        /// <summary>
        /// An array is left as the raw vec4 array for the GLSL to index. A single value reads its
        /// first registers: a float4x4 is rebuilt with mat4 from four registers, a float4 reads
        /// [0], a float3 reads its .xyz, and a float reads its .x.
        /// </summary>
        static string Expression((string Name, string Type, int Count) p)
        {
            string r = p.Name + "_";
            return p.Count > 0 ? r : p.Type == "float4x4" ? $"mat4({r}[0], {r}[1], {r}[2], {r}[3])"
                : p.Type == "float4" ? r + "[0]" : p.Type == "float3" ? r + "[0].xyz" : r + "[0].x";
        }

        /// <summary>
        /// Writes the parameter's class, type, name, an empty semantic, no annotations, rows,
        /// columns and element count. Each element follows as an unnamed parameter written by this
        /// same method, then no struct members. A non-array float type ends with a zeroed default
        /// of 4 bytes per value (64 for a float4x4); textures carry no data.
        /// </summary>
        static void WriteParameter(BinaryWriter w, string name, EffectParameterClass type, EffectParameterType of, int rows, int columns, int elements)
        {
            w.Write((byte)type);
            w.Write((byte)of);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write((byte)rows);
            w.Write((byte)columns);
            w.Write(elements);
            for (int i = 0; i < elements; i++)
                WriteParameter(w, "", type, of, rows, columns, 0);
            w.Write(0);
            if (elements == 0 && of == EffectParameterType.Single)
                w.Write(new byte[rows * columns * 4]);
        }
    }
}
