using System;
using System.IO;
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

        /// <summary>The StreamingAssets folder the build copies beside the tests.</summary>
        private static string DossierDonnees() => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        [Theory]
        [MemberData(nameof(Niveaux))]
        public void NiveauSeChargeEtSEvalue(int niveau)
        {
            var dossier = DossierDonnees();
            var nomScript = Path.Combine(dossier, niveau.ToString());

            var configuration = new GridConfiguration(nomScript);
            var instructions = LanguageTests.EvaluerNiveau(nomScript, configuration);

            Assert.NotEmpty(instructions);
            Assert.NotEmpty(configuration.TangibleObjects);
            var nbModeles = Directory.GetFiles(Path.Combine(dossier, "forme"), "forme_*.json").Length;
            Assert.All(configuration.TangibleObjects.Keys, numero => Assert.InRange(numero, 1, nbModeles));
        }
    }
}
