/*
 * Walks the ANTLR parse tree of a TangibleScript program as an interpreter. Evaluate starts a new
 * instruction list and visits the tree. Statements append Instruction records in execution order,
 * so loops and taken branches add one record for each executed step. Moves and turns are also
 * applied to a GridSimulator, so later caseDevant queries reflect the earlier moves. Expressions
 * return Value objects, and variables live in one flat dictionary with no scopes. Cast failures
 * surface as InvalidCastException and are rethrown as the script's TypeError or RuntimeError,
 * carrying the source line of the failing construct.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime.Tree;
using TangibleScript.Configuration;
using TangibleScript.Instructions;
using TangibleScript.Movements;
using UnityEngine;

namespace TangibleScript.Evaluation
{
    /// <summary>
    /// Plain holder for one object's grid position, rotation and color; the constructor only copies
    /// its arguments into the public fields.
    /// </summary>
    public class TangibleObjectConfiguration
    {
        public int PositionX;
        public int PositionY;
        public int Rotation;
        public Color Color;

        public TangibleObjectConfiguration(int positionX, int positionY, int rotation, Color color)
        {
            PositionX = positionX;
            PositionY = positionY;
            Rotation = rotation;
            Color = color;
        }
    }


    /// <summary>
    /// Every Visit method yields a Value; statements and blocks return Value.Void, while tests,
    /// expressions and atoms return their computed result.
    /// </summary>
    public sealed class EvaluationVisitor : TangibleScriptCSharpBaseVisitor<Value>
    {
        /// <summary>
        /// Flat variable store shared by assignments and for-loop counters. Evaluate does not clear
        /// it, so variables from one evaluation stay visible in the next run on the same visitor.
        /// </summary>
        private readonly Dictionary<string, Value> _memory = new Dictionary<string, Value>();
        private readonly GridConfiguration _gridConfig;
        private List<Instruction> _evaluatedInstructions;
        /// <summary>
        /// Built once per visitor; like _memory, it keeps its state across Evaluate calls, so each
        /// run continues from where the previous run left the objects.
        /// </summary>
        private GridSimulator _simulator;

        public EvaluationVisitor(GridConfiguration gridConfig)
        {
            _gridConfig = gridConfig;
            _simulator = new GridSimulator(gridConfig);
        }

        public List<Instruction> Evaluate(IParseTree tree)
        {
            // Each call gets a fresh list, so a list returned earlier is not touched by later
            // evaluations.
            _evaluatedInstructions = new List<Instruction>();
            Visit(tree);
            return _evaluatedInstructions;
        }
        
        #region stmt

        public override Value VisitAssignStmt(TangibleScriptCSharpParser.AssignStmtContext context) {
            var name = context.NAME().GetText();
            var value = Visit(context.test());
            // The instruction is recorded before the variable is stored. The stored value is also
            // returned, so an assignment evaluates to its right-hand side.
            _evaluatedInstructions.Add(new AssignInstruction(context.Start.Line, name, value));
            return _memory[name] = value;
        }

        public override Value VisitMoveStmt(TangibleScriptCSharpParser.MoveStmtContext context) {
            try {
                var objectNumber = Visit(context.atom()).As<TangibleObject>().Number;
                // Without a count the object moves once. A count of 3 gives one instruction with
                // MovementCount 3, not three separate instructions.
                var times = context.expr() != null ? Visit(context.expr()).As<int>() : 1;
                var movement = context.medialDirection().FORWARD() != null
                    ? Movement.MoveForward
                    : Movement.MoveBackward;

                var instruction = new TangibleInstruction(context.Start.Line, objectNumber, times, movement);
                _evaluatedInstructions.Add(instruction);
                // Simulating right after recording keeps the simulator in step with the
                // instruction list, so a later stat query sees this move.
                _simulator.Simulate(instruction);

                return Value.Void;
            }
            catch (System.InvalidCastException) {
                throw new TypeError("The move statement expects a tangible object and an integer",
                    context.Start.Line);
            }
        }

        public override Value VisitTurnStmt(TangibleScriptCSharpParser.TurnStmtContext context) {
            try {
                var objectNumber = Visit(context.atom()).As<TangibleObject>().Number;
                // When no angle is given, the default is a quarter turn of 90 degrees.
                var degree = context.expr() != null ? Visit(context.expr()).As<int>() : 90;
                var direction =
                    context.lateralDirection().LEFT() != null ? Movement.TurnLeft : Movement.TurnRight;

                const int degreeFactor = 45;

                // Turns are stored in steps of 45 degrees: 90 gives 2 steps, 135 gives 3, and 100
                // fails here. C# remainder keeps the dividend's sign, so -45 passes and yields -1
                // step.
                if (degree % degreeFactor != 0)
                    throw new ValueError("The rotation must be a multiple of 45 degrees",
                        context.Start.Line);

                _evaluatedInstructions.Add(
                    new TangibleInstruction(context.Start.Line, objectNumber, degree / degreeFactor, direction));

                // The simulator receives the raw degree value, while the recorded instruction
                // holds the step count.
                _simulator.SimulateTurn(objectNumber, direction, degree);

                return Value.Void;
            }
            catch (System.InvalidCastException) {
                throw new TypeError("The turn statement expects a tangible object and an integer",
                    context.Start.Line);
            }
        }

        #endregion

        #region tests

        public override Value VisitTest(TangibleScriptCSharpParser.TestContext context)
            => Visit(context.orTest());

        public override Value VisitOrTest(TangibleScriptCSharpParser.OrTestContext context) {
            var andTest = context.andTest();
            // A lone operand is returned as it is, with no boolean check, which lets integer and
            // object expressions pass up through the test rules.
            if (andTest.Length == 1)
                return Visit(andTest[0]);

            // Stops at the first true operand, so later operands are neither evaluated nor
            // type-checked, and any stat query they contain is not recorded. For example, false or
            // 5 throws TypeError, while true or 5 returns true.
            foreach (var operand in andTest) {
                var evaluatedAndTest = Visit(operand);
                if (evaluatedAndTest.Is<bool>()) {
                    if (evaluatedAndTest.As<bool>())
                        return new Value(true);
                }
                else
                    throw new TypeError("Operator OR can only be used between two boolean values",
                        context.Start.Line);
            }

            return new Value(false);
        }

        public override Value VisitAndTest(TangibleScriptCSharpParser.AndTestContext context) {
            var notTest = context.notTest();
            if (notTest.Length == 1)
                return Visit(notTest[0]);

            // Mirrors OR: evaluation stops at the first false operand. So false and 5 yields false
            // with no error, while true and 5 throws TypeError.
            foreach (var test in notTest) {
                var evaluatedNotTest = Visit(test);
                if (evaluatedNotTest.Is<bool>()) {
                    if (!evaluatedNotTest.As<bool>())
                        return new Value(false);
                }
                else
                    throw new TypeError("Operator AND can only be used between two boolean values",
                        context.Start.Line);
            }

            return new Value(true);
        }

        public override Value VisitNotTest(TangibleScriptCSharpParser.NotTestContext context) {
            try {
                // Nested NOT recurses, so not not true is true. Without a NOT, the comparison's
                // result is returned without a boolean check.
                return context.notTest() != null
                    ? new Value(!Visit(context.notTest()).As<bool>())
                    : Visit(context.comparison());
            }
            catch (System.InvalidCastException) {
                // Unlike the other operators, a failed NOT reports RuntimeError rather than
                // TypeError.
                throw new RuntimeError("Operator NOT can only be used in front of a boolean value",
                    context.Start.Line);
            }
        }

        public override Value VisitStatFrontStmt(TangibleScriptCSharpParser.StatFrontStmtContext context)
        {
            try {
                var objectNumber = Visit(context.objectAtom()).As<TangibleObject>().Number;
                // Each evaluation of the query records one DevantInstruction. A query inside a
                // loop body or a while test is therefore recorded once per evaluation.
                var statInstruction = new DevantInstruction(context.Start.Line, objectNumber);
                _evaluatedInstructions.Add(statInstruction);
                // The answer comes from the simulator, which reflects every move and turn
                // evaluated so far in this visitor.
                return new Value(_simulator.caseDevant(objectNumber));
            } catch (System.InvalidCastException) {
                throw new TypeError("The stat statement expects a tangible object and an integer",
                    context.Start.Line);
            }
        }

        public override Value VisitComparison(TangibleScriptCSharpParser.ComparisonContext context) {
            var operators = context.compOp();
            if (operators.Length == 0)
                return Visit(context.expr(0));

            try {
                var exprs = context.expr();
                // Chained comparisons hold only if every pair holds: 1 < 2 < 3 checks 1 < 2, then
                // 2 < 3. Each inner operand is visited once, its value kept as the next left.
                var right = Visit(exprs[0]);
                for (var i = 0; i < operators.Length; i++) {
                    var op = operators[i];
                    var left = right;
                    right = Visit(exprs[i + 1]);

                    // EQUALS and NOT_EQUALS compare through Value.Equals rather than As<int>, so
                    // they raise no cast failure here. The four ordering checks need integers. For
                    // example, 3 >= 3 skips the early return and yields true.
                    if (op.EQUALS() != null && !left.Equals(right))
                        return new Value(false);
                    if (op.NOT_EQUALS() != null && left.Equals(right))
                        return new Value(false);
                    if (op.GREATER_EQUAL() != null && left.As<int>() < right.As<int>())
                        return new Value(false);
                    if (op.GREATER_THAN() != null && left.As<int>() <= right.As<int>())
                        return new Value(false);
                    if (op.LESS_EQUAL() != null && left.As<int>() > right.As<int>())
                        return new Value(false);
                    if (op.LESS_THAN() != null && left.As<int>() >= right.As<int>())
                        return new Value(false);
                }

                return new Value(true);
            }
            catch (System.InvalidCastException) {
                throw new TypeError("You can only use comparison operators between integers",
                    context.Start.Line);
            }
        }

        public override Value VisitExpr(TangibleScriptCSharpParser.ExprContext context) {
            var terms = context.term();
            // A single term passes through unchanged, so booleans and objects reach the higher
            // rules untouched.
            if (terms.Length == 1)
                return Visit(terms[0]);

            try {
                var opContexts = context.exprOp();
                // Folds left to right, so 5 - 2 + 1 is (5 - 2) + 1 = 4.
                var total = Visit(terms[0]).As<int>();

                for (var i = 0; i < opContexts.Length; i++) {
                    var term = Visit(terms[i + 1]);
                    var opContext = opContexts[i];

                    if (opContext.PLUS() != null)
                        total += term.As<int>();
                    else if (opContext.MINUS() != null)
                        total -= term.As<int>();
                }

                return new Value(total);
            }
            catch (System.InvalidCastException) {
                throw new TypeError("You can only add or substract integers",
                    context.Start.Line);
            }
        }

        public override Value VisitTerm(TangibleScriptCSharpParser.TermContext context) {
            var factors = context.factor();
            if (factors.Length == 1)
                return Visit(factors[0]);

            var opContexts = context.termOp();
            // Folds left to right with C# integer rules: 7 / 2 is 3, -7 / 2 is -3, -7 % 3 is -1,
            // and 8 / 2 * 2 is 8. A zero divisor throws DivideByZeroException.
            var total = Visit(factors[0]).As<int>();

            for (var i = 0; i < opContexts.Length; i++) {
                var opContext = opContexts[i];
                var factor = Visit(factors[i + 1]).As<int>();

                if (opContext.STAR() != null)
                    total *= factor;
                else if (opContext.DIV() != null)
                    total /= factor;
                else if (opContext.MOD() != null)
                    total %= factor;
            }

            return new Value(total);
        }

        public override Value VisitFactor(TangibleScriptCSharpParser.FactorContext context) {
            if (context.atom() != null)
                return Visit(context.atom());

            try {
                // Unary signs nest through recursion: - - 3 gives 3, and - + 3 gives -3.
                var factor = Visit(context.factor()).As<int>();
                return context.exprOp().MINUS() != null
                    ? new Value(-factor)
                    : new Value(factor);
            }
            catch (System.InvalidCastException) {
                throw new TypeError("You can only add or substract integers",
                    context.Start.Line);
            }
        }

        public override Value VisitParenTest(TangibleScriptCSharpParser.ParenTestContext context)
            => Visit(context.test());

        #endregion

        #region atoms

        public override Value VisitNameAtom(TangibleScriptCSharpParser.NameAtomContext context) {
            var name = context.GetText();
            // Names are looked up only in _memory. With no scopes, a for-loop variable stays
            // readable after its loop ends.
            if (_memory.ContainsKey(name))
                return _memory[name];
            throw new NameError($"Variable name '{name}' is not defined",
                context.Start.Line);
        }

        public override Value VisitObjectAtom(TangibleScriptCSharpParser.ObjectAtomContext context) {
            var number = Visit(context.integerAtom()).As<int>();

            // Only numbers that are keys of the grid configuration's TangibleObjects are accepted.
            // The returned TangibleObject carries just that number.
            if (!_gridConfig.TangibleObjects.ContainsKey(number))
                throw new ValueError("No such object with this number : " + number,
                    context.Start.Line);

            return new Value(new TangibleObject(number));
        }

        public override Value VisitIntegerAtom(TangibleScriptCSharpParser.IntegerAtomContext context) {
            // Text with this prefix is a stat query used as an integer atom, so its value comes
            // from the simulator rather than from parsing digits.
            if (context.GetText().StartsWith("devantobjet"))
                return VisitStatFrontStmt(context.statFrontStmt());
            // int.Parse throws OverflowException for literals outside the Int32 range, and that
            // exception is not caught here.
            return new Value(int.Parse(context.GetText()));
        }

        public override Value VisitBooleanAtom(TangibleScriptCSharpParser.BooleanAtomContext context)
            => new Value(context.TRUE() != null);

        #endregion

        #region blocks

        public override Value VisitForStmt(TangibleScriptCSharpParser.ForStmtContext context) {
            var variable = context.NAME().GetText();
            var exprs = context.expr();
            // Both bounds are evaluated once, before the loop starts, so the body cannot change
            // the number of passes by altering them.
            var startValue = Visit(exprs[0]).As<int>();
            var endValue = Visit(exprs[1]).As<int>();
            var suite = context.suite();
            // Bounds are inclusive: 1 to 3 runs the body three times, with 1, 2 and 3. If the
            // start exceeds the end, the body never runs and the variable stays unassigned.
            for (var i = startValue; i <= endValue; i++) {
                // The counter comes from the C# loop, so an assignment to the variable inside the
                // body is overwritten at the next pass. After the loop, the variable holds the
                // last value run, for example 3.
                _memory[variable] = new Value(i);
                Visit(suite);
            }

            return Value.Void;
        }

        public override Value VisitIfStmt(TangibleScriptCSharpParser.IfStmtContext context) {
            var tests = context.test();
            var suites = context.suite();
            var ifs = context.IF();

            // Tests run in order, one per IF token, and only until the first true one; that test's
            // suite runs alone. For example, with two tests and three suites, false then true runs
            // suites[1].
            for (var i = 0; i < ifs.Length; i++) {
                var value = Visit(tests[i]);
                if (value.As<bool>()) {
                    Visit(suites[i]);
                    return Value.Void;
                }
            }

            // One more suite than tests means a trailing else, which runs only when every test was
            // false.
            if (suites.Length == ifs.Length + 1)
                Visit(suites.Last());

            return Value.Void;
        }

        public override Value VisitWhileStmt(TangibleScriptCSharpParser.WhileStmtContext context) {
            // The test is re-evaluated before each pass, including any stat query it contains,
            // which is recorded each time. Nothing limits the number of passes.
            while (Visit(context.test()).As<bool>())
                Visit(context.suite());

            return Value.Void;
        }

        #endregion
    }
}
