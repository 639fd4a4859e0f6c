/*
 * Builds a default CPU configuration and converts CPUs to and from XML text. One shared
 * XmlSerializer handles both directions. Load and Save only add file reading and writing around
 * FromXml and ToXml, so files and text callers share one format.
 */
using Sharp.Domain.Models;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Sharp.Domain.Factories
{
    /// <summary>
    /// Creates CPUs and reads and writes them in the one XML format of files, backup and USB.
    /// </summary>
    public static class CpuFactory
    {
        /// <summary>
        /// Created once and shared by FromXml and ToXml.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Cpu));

        public static Cpu New()
        {
            // A new CPU starts with one formula that has no steps and a capacity of 100. It gets
            // eight product names, "Produto 1" to "Produto 8", and eight stage names, "Etapa 1" to
            // "Etapa 8".
            return new Cpu
            {
                Info = new CpuInfo { SourceType = CpuInfo.Type.Mock, Name = "Nova configuração" },
                Formulas = { new Formula { Nome = "Formula 1" } },
                Params = new Params { Capacidade = 100 },
                Produtos = Enumerable.Range(1, 8).Select(i => "Produto " + i).ToList(),
                Etapas = Enumerable.Range(1, 8).Select(i => "Etapa " + i).ToList()
            };
        }

        public static Cpu Load(string path)
        {
            return FromXml(File.ReadAllText(path));
        }

        public static void Save(Cpu cpu, string path)
        {
            File.WriteAllText(path, ToXml(cpu));
        }

        public static Cpu FromXml(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // XmlSerializer throws InvalidOperationException when the text is not a valid Cpu
                // document, and that exception reaches the caller.
                return (Cpu)Serializer.Deserialize(reader);
            }
        }

        public static string ToXml(Cpu cpu)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, cpu);
                return writer.ToString();
            }
        }
    }
}
