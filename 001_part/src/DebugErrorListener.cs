/*
 * Turns every ANTLR syntax error reported to it into a thrown SyntaxError that carries the
 * message, line and column.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;


public class DebugErrorListener<T> : IAntlrErrorListener<T>
{
    public void SyntaxError(IRecognizer recognizer, T offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
    {
        throw new SyntaxError($"{msg}\t[line {line}, column {charPositionInLine}]");
    }
}
