using System;
using System.Text;
using System.Collections.Generic;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;

/// <summary>
/// @override C# specific Lexer (Handle INDENTS/DEDENTS)
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.3")]
[System.CLSCompliant(false)]
public class TangibleScriptCSharpLexer : Lexer {
	public const int
		BACKWARD=1, BY=2, CELLS=3, DEGREES=4, ELSE=5, FOR=6, FORWARD=7, FROM=8, 
		IF=9, LEFT=10, MOVE=11, OBJECT=12, RIGHT=13, TO=14, TURN=15, WHILE=16, 
		TRUE=17, FALSE=18, STATFRONT=19, NEWLINE=20, OR=21, AND=22, EQUALS=23, 
		NOT_EQUALS=24, NOT=25, NAME=26, INTEGER=27, VIDE=28, STAR=29, OPEN_PAREN=30, 
		CLOSE_PAREN=31, COLON=32, ASSIGN=33, PLUS=34, MINUS=35, DIV=36, MOD=37, 
		LESS_THAN=38, LESS_EQUAL=39, GREATER_THAN=40, GREATER_EQUAL=41, TO_SKIP=42, 
		UNKNOWN_CHAR=43;

	private const int INDENT = 44;
	private const int DEDENT = 45;

	private Queue<IToken> tokens = new Queue<IToken>();
	private Stack<int> indents = new Stack<int>();
	private int opened = 0;
	private IToken lastToken = null;

	/// <summary>
	/// @override the default lexer Emit
	/// get the token and put it into the Queue
	/// </summary>
	/// <param name="token"></param>
	public override void Emit(IToken token)
	{
		base.Token = token;
		tokens.Enqueue(token);
	}

	/// <summary>
	/// NextToken
	/// Handle all the INDENT/DEDENT things
	/// </summary>
	/// <returns>Returns the NEXT TOKEN IF EXIST</returns>
	public override IToken NextToken()
	{
		if (InputStream.La(1) == TokenConstants.Eof && this.indents.Count != 0)
		{
			// remove any trailing EOF tokens from our buffer
			for (int i = 0; i < tokens.Count; i++) {
				IToken tmp = tokens.Dequeue ();
				if (tmp.Type != TokenConstants.Eof) {
					tokens.Enqueue (tmp);
				}
			}

			// First emit an extra line break that serves as the end of the statement.
			Emit(commonToken(TangibleScriptCSharpLexer.NEWLINE, "\n"));

			// Now emit as much DEDENT tokens as needed.
			while (indents.Count != 0) {
				Emit(createDedent());
				indents.Pop();
			}

			// Put the EOF back on the token stream.

			Emit (commonToken(TokenConstants.Eof, "<EOF>"));
		}

		IToken next = base.NextToken();
		if (next.Channel == TokenConstants.DefaultChannel) {
			// Keep track of the last token on the default channel.
			this.lastToken = next;
		}

		return tokens.Count == 0 ? next : tokens.Dequeue();
	}

	private IToken createDedent()
	{
		var dedent = commonToken(TangibleScriptCSharpLexer.DEDENT, "");
		dedent.Line = this.lastToken.Line;
		return dedent;
	}

	private CommonToken commonToken(int type, string text)
	{
		int stop = this.CharIndex - 1;
		int start = text.Length == 0 ? stop : stop - text.Length + 1;
		return new CommonToken(this._tokenFactorySourcePair, type, TokenConstants.DefaultChannel, start, stop);
	}

	// Calculates the indentation of the provided spaces, taking the
	// following rules into account:
	//
	// "Tabs are replaced (from left to right) by one to eight spaces
	//  such that the total number of characters up to and including
	//  the replacement is a multiple of eight [...]"
	//
	//  -- https://docs.python.org/3.1/reference/lexical_analysis.html#indentation
	static int getIndentationCount(string spaces) {

		int count = 0;
		foreach (char ch in spaces.ToCharArray()) {
			switch (ch) {
			case '\t':
				count += 8 - (count % 8);
				break;
			default:
				// A normal space char.
				count++;
				break;
			}
		}

		return count;
	}

	bool atStartOfInput() {
		return Column == 0 && Line == 1;
	}

	public TangibleScriptCSharpLexer(ICharStream input)
		: base(input)
	{
		Interpreter = new LexerATNSimulator(this, _ATN);
	}

	[NotNull]
	public override IVocabulary Vocabulary {
		get {
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "TangibleScriptCSharp.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override string[] ModeNames { get { return modeNames; } }

	public override string SerializedAtn { get { return _serializedATN; } }

	public override void Action(RuleContext _localctx, int ruleIndex, int actionIndex) {
		switch (ruleIndex) {
		case 19:
			NEWLINE_action(_localctx, actionIndex);
			break;

		case 29:
			OPEN_PAREN_action(_localctx, actionIndex);
			break;

		case 30:
			CLOSE_PAREN_action(_localctx, actionIndex);
			break;
		}
	}
	private void NEWLINE_action(RuleContext _localctx, int actionIndex) {
		switch (actionIndex) {
		case 0:

			//NEWLINE lexer rule.
			var newLine = System.Text.RegularExpressions.Regex.Replace(Text, @"[^\r\n]+", "");
			var spaces = System.Text.RegularExpressions.Regex.Replace(Text, @"[\r\n]+", "");
			var next = InputStream.La(1);

			if (opened > 0 || next == '\r' || next == '\n' || next == '#')
			{
				// If we're inside a list or on a blank line, ignore all indents,
				// dedents and line breaks.
				Skip();
			}
			else
			{
				Emit(commonToken(NEWLINE, newLine));

				int indent = getIndentationCount(spaces);
				int previous = indents.Count == 0 ? 0 : indents.Peek();

				if (indent == previous) {
					// skip indents of the same size as the present indent-size
					Skip();
				}
				else if (indent > previous) {
					indents.Push(indent);
					Emit(commonToken(INDENT, spaces));
				}
				else {
					// Possibly emit more than 1 DEDENT token.
					while(indents.Count != 0 && indents.Peek() > indent) {
						this.Emit(createDedent());
						indents.Pop();
					}
				}
			}

			break;
		}
	}
	private void OPEN_PAREN_action(RuleContext _localctx, int actionIndex) {
		switch (actionIndex) {
		case 1:
			opened++;
			break;
		}
	}
	private void CLOSE_PAREN_action(RuleContext _localctx, int actionIndex) {
		switch (actionIndex) {
		case 2:
			opened--;
			break;
		}
	}
	public override bool Sempred(RuleContext _localctx, int ruleIndex, int predIndex) {
		switch (ruleIndex) {
		case 19:
			return NEWLINE_sempred(_localctx, predIndex);
		}
		return true;
	}
	private bool NEWLINE_sempred(RuleContext _localctx, int predIndex) {
		switch (predIndex) {
		case 0:
			return atStartOfInput();
		}
		return true;
	}

	private static string _serializeATN() {
		StringBuilder sb = new StringBuilder();
		sb.Append("\x3\xAF6F\x8320\x479D\xB75C\x4880\x1605\x191C\xAB37\x2\x2D\x15C\b\x1\x4");
		sb.Append("$G%I&K'M(O)Q*S+U,W-Y\x2[\x2]\x2_\x2\x61\x2\x63\x2\x65\x2\x3");
		sb.Append("\x158\x15E\x165\x16B\x16D\x192\x19F\x1A5\x1AA\x1AD\x1B1\x1B4");
		sb.Append("\x16B\x1\x2\x2\x2\x16C\x1\x2\x2\x2\ak\x2\x12\x16F\x2\x1l\x3\x2");
		return sb.ToString();
	}

	public static string[] modeNames = {
		"DEFAULT_MODE"
	};

	public static readonly string[] ruleNames = {
		"BACKWARD", "BY", "CELLS", "DEGREES", "ELSE", "FOR", "FORWARD", "FROM", 
		"IF", "LEFT", "MOVE", "OBJECT", "RIGHT", "TO", "TURN", "WHILE", "TRUE", 
		"FALSE", "STATFRONT", "NEWLINE", "OR", "AND", "EQUALS", "NOT_EQUALS", 
		"NOT", "NAME", "INTEGER", "VIDE", "STAR", "OPEN_PAREN", "CLOSE_PAREN", 
		"COLON", "ASSIGN", "PLUS", "MINUS", "DIV", "MOD", "LESS_THAN", "LESS_EQUAL", 
		"GREATER_THAN", "GREATER_EQUAL", "TO_SKIP", "UNKNOWN_CHAR", "NON_ZERO_DIGIT", 
		"DIGIT", "SPACES", "COMMENT", "LINE_JOINING", "ID_START", "ID_CONTINUE"
	};

	private static readonly string[] _LiteralNames = {
		null, "'vers l'arrière'", "'de'", null, null, "'sinon'", "'pour'", "'vers l'avant'", 
		"'allant de'", "'si'", "'vers sa gauche'", "'déplacer'", "'objet numéro'", 
		"'vers sa droite'", "'à'", "'tourner'", "'tant que'", "'vrai'", "'faux'", 
		"'devant'", null, null, null, null, null, null, null, null, "'0'", "'*'", 
		"'('", "')'", "':'", "'='", "'+'", "'-'", "'/'", "'%'", "'<'", "'<='", 
		"'>'", "'>='"
	};
	private static readonly string[] _SymbolicNames = {
		null, "BACKWARD", "BY", "CELLS", "DEGREES", "ELSE", "FOR", "FORWARD", 
		"FROM", "IF", "LEFT", "MOVE", "OBJECT", "RIGHT", "TO", "TURN", "WHILE", 
		"TRUE", "FALSE", "STATFRONT", "NEWLINE", "OR", "AND", "EQUALS", "NOT_EQUALS", 
		"NOT", "NAME", "INTEGER", "VIDE", "STAR", "OPEN_PAREN", "CLOSE_PAREN", 
		"COLON", "ASSIGN", "PLUS", "MINUS", "DIV", "MOD", "LESS_THAN", "LESS_EQUAL", 
		"GREATER_THAN", "GREATER_EQUAL", "TO_SKIP", "UNKNOWN_CHAR"
	};
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	private static string _serializedATN = _serializeATN();
	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());
}
