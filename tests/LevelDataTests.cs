using System;
using System.IO;
using System.Linq;
using System.Text;
using Antlr4.Runtime;
using TangibleScript.Configuration;
using TangibleScript.Evaluation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shipped levels (StreamingAssets/1 .. 20): each loads its grid configuration, parses and
    /// evaluates through the committed lexer, the generated parser and EvaluationVisitor, and only
    /// uses pieces that have a shape model.
    /// </summary>
    public class LevelDataTests
    {
        public static TheoryData<int> Niveaux()
        {
            var data = new TheoryData<int>();
            for (var i = 1; i <= 20; i++)
                data.Add(i);
            return data;
        }

        // The copy beside the built tests first, else the source folder above the test assembly.
        private static string DossierDonnees()
        {
            var copie = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            if (File.Exists(Path.Combine(copie, "1.tsc")))
                return copie;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var source = Path.Combine(dir.FullName, "001_part", "StreamingAssets");
                if (File.Exists(Path.Combine(source, "1.tsc")))
                    return source;
            }
            throw new DirectoryNotFoundException("StreamingAssets with the levels not found");
        }

        [Theory]
        [MemberData(nameof(Niveaux))]
        public void NiveauSeChargeEtSEvalue(int niveau)
        {
            var dossier = DossierDonnees();
            var nomScript = Path.Combine(dossier, niveau.ToString());

            var configuration = new GridConfiguration(nomScript);
            var lexer = new TangibleScriptCSharpLexer(new AntlrFileStream(nomScript + ".tsc", Encoding.UTF8));
            lexer.AddErrorListener(new DebugErrorListener<int>());
            var parser = new TangibleScriptCSharpParser(new CommonTokenStream(lexer));
            parser.AddErrorListener(new DebugErrorListener<IToken>());
            var instructions = new EvaluationVisitor(configuration).Evaluate(parser.fileInput());

            Assert.NotEmpty(instructions);
            Assert.NotEmpty(configuration.TangibleObjects);
            var nbModeles = Directory.GetFiles(Path.Combine(dossier, "forme"), "forme_*.json").Length;
            Assert.All(configuration.TangibleObjects.Keys, numero => Assert.InRange(numero, 1, nbModeles));
        }
    }
}
