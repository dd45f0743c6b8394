/*
 * Each test writes a level's .config.json and .tsc into its own temporary folder and then does one
 * of two things. It either runs the level through the lexer, the parser and EvaluationVisitor and
 * compares the resulting instructions, or it checks that a faulty script or configuration throws a
 * typed error naming its position. xUnit builds a new instance for every test, so the constructor
 * creates a fresh folder each time and Dispose deletes it. Instructions are compared as flat
 * tuples built by Decrire, and tuples compare by value in Assert.Equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Antlr4.Runtime;
using TangibleScript.Configuration;
using TangibleScript.Evaluation;
using TangibleScript.Instructions;
using TangibleScript.Movements;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The TangibleScript language: a level (its .config.json and its .tsc) read, parsed and
    /// evaluated as InterpreterScript.chargerNiveau does, and the errors that stop a level.
    /// </summary>
    public class LanguageTests : IDisposable
    {
        // A 6 x 3 grid; piece 1 at (1,0) facing +x, piece 2 at (3,0) facing -x.
        private const string Configuration =
            "{\"Grid\":{\"Size\":{\"X\":6,\"Y\":3}},\"TangibleObjects\":[" +
            "{\"Number\":1,\"Color\":\"#3366CC\",\"Rotation\":0,\"StartPosition\":{\"X\":1,\"Y\":0}}," +
            "{\"Number\":2,\"Rotation\":180,\"StartPosition\":{\"X\":3,\"Y\":0}}]}";

        /// <summary>
        /// The Guid in "N" form (32 hex digits, no dashes) gives every instance a distinct folder,
        /// so tests running in parallel never overwrite each other's "niveau" files.
        /// </summary>
        private readonly string _dossier =
            Path.Combine(Path.GetTempPath(), "tangible-language-" + Guid.NewGuid().ToString("N"));

        public LanguageTests()
        {
            Directory.CreateDirectory(_dossier);
        }

        public void Dispose()
        {
            // The recursive delete also removes the .config.json and .tsc files the test wrote
            // inside the folder.
            Directory.Delete(_dossier, true);
        }

        private List<Instruction> Evaluer(string script, string configuration = Configuration)
        {
            // Both files share the base name "niveau" because GridConfiguration and EvaluerNiveau
            // take that base path and append their own extensions.
            var nomScript = Path.Combine(_dossier, "niveau");
            File.WriteAllText(nomScript + ".config.json", configuration);
            // The text is written as UTF-8, so the accented keywords (déplacer, numéro, à, degrés)
            // come back unchanged when EvaluerNiveau reads the file.
            File.WriteAllText(nomScript + ".tsc", script, new UTF8Encoding(false));

            // The configuration is parsed before the script is read, so an invalid configuration
            // throws GridConfigurationError before any script error can appear.
            return EvaluerNiveau(nomScript, new GridConfiguration(nomScript));
        }

        /// <summary>Reads, parses and evaluates a level's script as InterpreterScript.chargerNiveau does.</summary>
        private static List<Instruction> EvaluerNiveau(string nomScript, GridConfiguration gridConfiguration)
        {
            var lexer = new TangibleScriptCSharpLexer(new AntlrInputStream(File.ReadAllText(nomScript + ".tsc")));
            // The error listeners go on the lexer and the parser alike; as the theory below shows,
            // a syntax error then surfaces as SyntaxError carrying "[line L, column C]".
            lexer.AddErrorListener(new DebugErrorListener<int>());
            var parser = new TangibleScriptCSharpParser(new CommonTokenStream(lexer));
            parser.AddErrorListener(new DebugErrorListener<IToken>());
            // fileInput is the start rule. Evaluate returns the instructions in the order they
            // run: loops are unrolled, only the branch taken appears, and `si` and `pour` lines
            // yield no instruction of their own.
            return new EvaluationVisitor(gridConfiguration).Evaluate(parser.fileInput());
        }

        // (line, kind, piece, movement, count); movements compare as values (TurnLeft is also named TurnCW).
        private static (int, string, int, Movement?, int) Decrire(Instruction instruction)
        {
            // An instruction type not listed here throws with the type's name, so the test fails
            // naming the unexpected kind instead of comparing a wrong tuple.
            switch (instruction)
            {
                case TangibleInstruction t:
                    return (t.LineNumber, "mouvement", t.ObjectNumber, t.MovementGroup.Movement, t.MovementGroup.MovementCount);
                case DevantInstruction d:
                    return (d.LineNumber, "devant", d.NumeroObjet, null, 0);
                case AssignInstruction a:
                    return (a.LineNumber, "affectation", 0, null, 0);
                default:
                    throw new InvalidOperationException(instruction.GetType().Name);
            }
        }

        [Fact]
        public void UnNiveauSeLitSAnalyseEtSEvalue()
        {
            var script =
                "i = 2\n" +
                "déplacer objet numéro 1 vers l'avant\n" +
                "k = devant objet numéro 2\n" +
                "si k == 1 :\n" +
                "\tdéplacer objet numéro 1 vers l'arrière de i cases\n" +
                "tourner objet numéro 1 vers sa gauche\n" +
                "pour j allant de 1 à 3 :\n" +
                "\tsi j == 1 :\n" +
                "\t\ttourner objet numéro 2 vers sa droite de 45 degrés\n" +
                "\tsinon si j == 2 :\n" +
                "\t\ttourner objet numéro 2 vers sa gauche de 90 degrés\n" +
                "\tsinon :\n" +
                "\t\tdéplacer objet numéro 2 vers l'arrière\n" +
                "tant que devant objet numéro 1 == 0 :\n" +
                "\tdéplacer objet numéro 1 vers l'avant\n";

            var instructions = Evaluer(script);

            Assert.Equal(new (int, string, int, Movement?, int)[]
            {
                (1, "affectation", 0, null, 0),
                (2, "mouvement", 1, Movement.MoveForward, 1),
                // Piece 1, now at (2,0), is what piece 2 faces: k is 1, so line 5 runs.
                (3, "devant", 2, null, 0),
                (3, "affectation", 0, null, 0),
                (5, "mouvement", 1, Movement.MoveBackward, 2),
                (6, "mouvement", 1, Movement.TurnLeft, 2),
                (9, "mouvement", 2, Movement.TurnRight, 1),
                (11, "mouvement", 2, Movement.TurnLeft, 2),
                (13, "mouvement", 2, Movement.MoveBackward, 1),
                // Piece 1 at (0,0) faces +y: two empty cells, then the edge of the grid (-1).
                (14, "devant", 1, null, 0),
                (15, "mouvement", 1, Movement.MoveForward, 1),
                (14, "devant", 1, null, 0),
                (15, "mouvement", 1, Movement.MoveForward, 1),
                (14, "devant", 1, null, 0),
            }, instructions.Select(Decrire));
        }

        // A step into another piece's cell is not taken: the piece stops behind it, which stays.
        [Fact]
        public void UnPionSArreteDevantUnAutre()
        {
            var instructions = Evaluer("déplacer objet numéro 1 vers l'avant de 3 cases\n" +
                                       "si devant objet numéro 2 == 1 :\n\ttourner objet numéro 2 vers sa droite\n");

            Assert.Equal((3, "mouvement", 2, Movement.TurnRight, 2), Decrire(instructions.Last()));
        }

        [Theory]
        [InlineData("i = 1\ndéplacer objet numéro 1 vers lavant\n", typeof(SyntaxError), "[line 2, column 24]")]
        [InlineData("i = 1\ndéplacer objet numéro 1 vers l'avant de n cases\n", typeof(NameError), "[line 2]")]
        [InlineData("tourner objet numéro 1 vers sa gauche de 30 degrés\n", typeof(ValueError), "[line 1]")]
        [InlineData("i = 1\n\ndéplacer objet numéro 7 vers l'avant\n", typeof(ValueError), "[line 3]")]
        [InlineData("si vrai et 1 :\n\ti = 1\n", typeof(TypeError), "[line 1]")]
        [InlineData("i = 0\nsi faux ou i :\n\ti = 1\n", typeof(TypeError), "[line 2]")]
        public void UnScriptFautifEstRejeteAvecSaLigne(string script, Type erreur, string position)
        {
            // Record.Exception returns null when nothing is thrown, and Assert.IsType then fails
            // on that null.
            var exception = Record.Exception(() => Evaluer(script));

            Assert.IsType(erreur, exception);
            Assert.Contains(position, exception.Message);
        }

        /// <summary>
        /// Cases in order: number 1 declared twice; number 10 refused; rotation 100, whose message
        /// names 90° as the nearest valid value; X = 6, outside a six-column grid (0 to 5); and Y =
        /// -1.
        /// </summary>
        [Theory]
        [InlineData("{\"Number\":1,\"Rotation\":0,\"StartPosition\":{\"X\":0,\"Y\":0}},{\"Number\":1,\"Rotation\":0,\"StartPosition\":{\"X\":1,\"Y\":0}}", "already exists")]
        [InlineData("{\"Number\":10,\"Rotation\":0,\"StartPosition\":{\"X\":0,\"Y\":0}}", "Invalid object number : 10")]
        [InlineData("{\"Number\":1,\"Rotation\":100,\"StartPosition\":{\"X\":0,\"Y\":0}}", "closest valid rotation : 90°")]
        [InlineData("{\"Number\":1,\"Rotation\":0,\"StartPosition\":{\"X\":6,\"Y\":0}}", "x axis")]
        [InlineData("{\"Number\":1,\"Rotation\":0,\"StartPosition\":{\"X\":0,\"Y\":-1}}", "y axis")]
        public void UneConfigurationInvalideEstRejetee(string objets, string message)
        {
            var nomScript = Path.Combine(_dossier, "niveau");
            File.WriteAllText(nomScript + ".config.json",
                "{\"Grid\":{\"Size\":{\"X\":6,\"Y\":3}},\"TangibleObjects\":[" + objets + "]}");

            // The constructor alone validates the configuration; no script file is written for
            // these cases.
            var exception = Assert.Throws<GridConfigurationError>(() => new GridConfiguration(nomScript));

            Assert.Contains(message, exception.Message);
        }
    }
}
