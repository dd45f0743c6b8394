/*
 * TangibleScript: the French, Python-like language of the level scripts (StreamingAssets/*.tsc).
 *
 *   i = 4
 *   déplacer objet numéro 1 vers l'avant de 2 cases
 *   tourner objet numéro 1 vers sa gauche de 90 degrés
 *   si i >= 3 :
 *   	déplacer objet numéro 1 vers l'arrière
 *   sinon si i < 2 :
 *   	tourner objet numéro 2 vers sa droite
 *   sinon :
 *   	déplacer objet numéro 2 vers l'avant
 *   pour j allant de 1 à 3 :
 *   	déplacer objet numéro 1 vers l'avant
 *   tant que devant objet numéro 1 == 0 :
 *   	déplacer objet numéro 1 vers l'avant
 *
 * Blocks are delimited by indentation, as in Python: the lexer's members (in
 * TangibleScriptCSharpLexer.cs, which the rule actions call) turn the indentation at
 * the start of each line into INDENT and DEDENT tokens (44 and 45, the two token types right
 * after the lexer's own, which the parser rules below define implicitly).
 *
 * The C# lexer, parser and visitor beside this file come from it (see the README for the
 * command); of the generated lexer only its serialized ATN is kept, in
 * TangibleScriptCSharpLexer.cs.
 */
grammar TangibleScriptCSharp;

/*
 * parser rules
 */

fileInput
 : ( NEWLINE | stmt )* EOF
 ;

stmt
 : simpleStmt
 | compoundStmt
 ;

// A statement ends with its line; at the very end of a file the line break may be missing.
simpleStmt
 : ( assignStmt | moveStmt | turnStmt ) ( NEWLINE | EOF )
 ;

compoundStmt
 : ifStmt
 | forStmt
 | whileStmt
 ;

// i = 4
assignStmt
 : NAME ASSIGN test
 ;

// déplacer objet numéro 1 vers l'avant de 2 cases
moveStmt
 : MOVE atom medialDirection ( BY expr CELLS )?
 ;

// tourner objet numéro 1 vers sa gauche de 90 degrés
turnStmt
 : TURN atom lateralDirection ( BY expr DEGREES )?
 ;

// si ... : / sinon si ... : / sinon :
ifStmt
 : IF test COLON suite ( ELSE IF test COLON suite )* ( ELSE COLON suite )?
 ;

// pour i allant de 1 à 3 :
forStmt
 : FOR NAME FROM expr TO expr COLON suite
 ;

// tant que ... :
whileStmt
 : WHILE test COLON suite
 ;

suite
 : simpleStmt
 | NEWLINE INDENT stmt+ DEDENT
 ;

test
 : orTest
 ;

orTest
 : andTest ( OR andTest )*
 ;

andTest
 : notTest ( AND notTest )*
 ;

notTest
 : NOT notTest
 | comparison
 ;

comparison
 : expr ( compOp expr )*
 ;

compOp
 : LESS_THAN
 | GREATER_THAN
 | EQUALS
 | GREATER_EQUAL
 | LESS_EQUAL
 | NOT_EQUALS
 ;

expr
 : term ( exprOp term )*
 ;

exprOp
 : PLUS
 | MINUS
 ;

term
 : factor ( termOp factor )*
 ;

termOp
 : STAR
 | DIV
 | MOD
 ;

factor
 : exprOp factor
 | atom
 ;

atom
 : nameAtom
 | objectAtom
 | integerAtom
 | booleanAtom
 | parenTest
 ;

nameAtom
 : NAME
 ;

// objet numéro 2
objectAtom
 : OBJECT integerAtom
 ;

integerAtom
 : INTEGER
 | VIDE
 | statFrontStmt
 ;

booleanAtom
 : TRUE
 | FALSE
 ;

parenTest
 : OPEN_PAREN test CLOSE_PAREN
 ;

// devant objet numéro 2: the number in the cell that piece faces (0 empty, -1 off the grid)
statFrontStmt
 : STATFRONT objectAtom
 ;

medialDirection
 : FORWARD
 | BACKWARD
 ;

lateralDirection
 : LEFT
 | RIGHT
 ;

/*
 * lexer rules
 *
 * Their order gives the token types 1 to 43. A keyword made of several words is one token
 * ('vers l\'avant', 'tant que'); a keyword wins over NAME for the same text because it comes
 * first. OR, AND, NOT, EQUALS and NOT_EQUALS are written as sequences rather than as a single
 * literal, so that, as in TangibleScriptCSharpLexer.cs, they have no literal name.
 */

BACKWARD : 'vers l\'arrière';
BY : 'de';
CELLS : 'case' 's'?;
DEGREES : 'degré' 's'?;
ELSE : 'sinon';
FOR : 'pour';
FORWARD : 'vers l\'avant';
FROM : 'allant de';
IF : 'si';
LEFT : 'vers sa gauche';
MOVE : 'déplacer';
OBJECT : 'objet numéro';
RIGHT : 'vers sa droite';
TO : 'à';
TURN : 'tourner';
WHILE : 'tant que';
TRUE : 'vrai';
FALSE : 'faux';
STATFRONT : 'devant';

NEWLINE
 : ( {atStartOfInput()}? SPACES
   | ( '\r'? '\n' | '\r' ) SPACES?
   )
   {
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

   }
 ;

OR : 'o' 'u';
AND : 'e' 't';
EQUALS : '=' '=';
NOT_EQUALS : '!' '=';
NOT : 'n' 'o' 'n';

NAME
 : ID_START ID_CONTINUE*
 ;

INTEGER
 : NON_ZERO_DIGIT DIGIT*
 ;

VIDE : '0';
STAR : '*';
OPEN_PAREN : '(' {opened++;};
CLOSE_PAREN : ')' {opened--;};
COLON : ':';
ASSIGN : '=';
PLUS : '+';
MINUS : '-';
DIV : '/';
MOD : '%';
LESS_THAN : '<';
LESS_EQUAL : '<=';
GREATER_THAN : '>';
GREATER_EQUAL : '>=';

TO_SKIP
 : ( SPACES | COMMENT | LINE_JOINING ) -> skip
 ;

UNKNOWN_CHAR
 : .
 ;

fragment NON_ZERO_DIGIT
 : [1-9]
 ;

fragment DIGIT
 : [0-9]
 ;

fragment SPACES
 : [ \t]+
 ;

fragment COMMENT
 : '#' ~[\r\n]*
 ;

fragment LINE_JOINING
 : '\\' SPACES? ( '\r'? '\n' | '\r' )
 ;

// Letters, the accented ones of Latin-1 too, and '_'.
fragment ID_START
 : [a-zA-Z_]
 | [\u00C0-\u00D6]
 | [\u00D8-\u00F6]
 | [\u00F8-\u00FF]
 ;

fragment ID_CONTINUE
 : ID_START
 | [0-9]
 ;
