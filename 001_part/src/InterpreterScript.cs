/*
 * Runs the level loop of a code-reading game. Awake builds one script path per level, loads the
 * shape models and restores saved progress from PlayerPrefs. chargerNiveau then shows the level's
 * script as one TextMesh per line and parses it with the ANTLR lexer, parser and EvaluationVisitor
 * into a deque of instructions. Each frame, Update starts a coroutine that passes the front
 * instruction through a chain of handlers. Tangible instructions are matched against the player's
 * moves reported through RegisterMovement: a match moves the instruction into the completed deque,
 * and a mismatch rolls the moves back. When no instruction is left, the victory effects play and
 * MenuCoroutine saves the score and loads the next level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using TangibleScript.Configuration;
using TangibleScript.Evaluation;
using TangibleScript.Instructions;
using TangibleScript.Movements;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Wintellect.PowerCollections;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

public class InterpreterScript : MonoBehaviour
{
    [Header("Noms des fichiers de configuration :")]
    public string[] filesToLoad = new string[20];
    /// <summary>
    /// Each name is read from StreamingAssets/forme/&lt;name&gt;.json.
    /// </summary>
    public string[] shapesToLoad = new string[3];
    
    /// <summary>
    /// Indexed by level number in chargerNiveau, so it needs an entry for every level index that
    /// can be loaded.
    /// </summary>
    public Sprite[] spritesQuartImages;
    /// <summary>
    /// Hidden instantly when a level loads, and faded in only the first time that level is won.
    /// </summary>
    public Image quartImages;
    
    [Space(10)]
    [Header("Game Configuration :")]
    public int NBNIVEAUX = 20;

    [Space(10)]
    [Header("Couleurs du code :")]
    public Color DefaultLineColor;
    /// <summary>
    /// Under ActionsFaitesEtAFaire, this marks the line of the next pending instruction.
    /// </summary>
    public Color CurrentLineColor;
    /// <summary>
    /// While the current line has this color, Update stops scrolling the code.
    /// </summary>
    public Color FailedLineColor;
    public Color SucceedLineColor;

    [Space(10)]
    [Header("Scripts :")]
    public GridScript GridScript;
    public SquareDetector SquareDetector;
    public PatternController PatternController;
    public LevelSelectorScript levelSelectorScript;

    [Space(10)]
    [Header("Erreurs Texts :")] 
    public Text nbErreurTotalText;

    [Space(10)] 
    [Header("Erreurs du niveau :")]
    public GameObject nbErreursNiveau;

    private const string ScriptExtension = ".tsc";
    /// <summary>
    /// Vertical gap in local units between consecutive code lines. Line i sits at -0.22 × i.
    /// </summary>
    private const float LineSpacing = 0.22f;
    private const float CharSize = 1;

    /// <summary>
    /// The line last highlighted by success or failure; Update scrolls the code to follow it.
    /// </summary>
    private TextMesh _currentCodeLine;
    /// <summary>
    /// Counts single moves already applied for the current tangible instruction in Automatic mode.
    /// It is reset when the group completes and when a level loads, and it also appears in trace
    /// records.
    /// </summary>
    private int _currentMovementCount;
    /// <summary>
    /// Update starts instructions only while this is Playing. Failed pauses play until
    /// ResumeCoroutine ends, and Succeed stops it for good.
    /// </summary>
    private GameState _gameState;
    /// <summary>
    /// Pending instructions; the front one is the instruction being checked.
    /// </summary>
    private Deque<Instruction> _uncheckedInstructions;
    /// <summary>
    /// Completed instructions in order. Restart pushes them back in front of the pending ones.
    /// </summary>
    private Deque<Instruction> _correctInstructions;
    /// <summary>
    /// Non-null while ProcessNextInstruction runs, so Update never runs two of them at once.
    /// </summary>
    private Coroutine _currentCoroutine;

    /// <summary>
    /// One path per level index, with no extension; ScriptExtension is appended in chargerNiveau.
    /// </summary>
    private List<string> scriptNames;

    /// <summary>
    /// Player moves not yet consumed, with consecutive moves of the same object and movement merged
    /// into one counted group. Matching decrements these groups, and every successful instruction
    /// clears the queue.
    /// </summary>
    public Deque<KeyValuePair<int, MovementGroup>> ObjectMovementsQueue = new Deque<KeyValuePair<int, MovementGroup>>();

    /// <summary>
    /// Full move history since the last Restart, one entry per single move. StepByStep failures use
    /// it to undo every move.
    /// </summary>
    public Deque<KeyValuePair<int, MovementGroup>> ObjectMovements = new Deque<KeyValuePair<int, MovementGroup>>();

    private int niveauCourant;

    /// <summary>
    /// Shape models passed to GridScript.initialise on every level load.
    /// </summary>
    public List<Forme> formeModeles;

    /// <summary>
    /// 1 for each level won at least once, else 0. A sum equal to NBNIVEAUX means every level is
    /// done.
    /// </summary>
    int[] reussiteParNiveau;

    /// <summary>
    /// Lowest error count saved for each won level.
    /// </summary>
    int[] nbErreurParNiveau;

    /// <summary>
    /// Errors in the current attempt; reset on each level load.
    /// </summary>
    int nbErreurNiveauCourant;


    // Use this for initialization
    void Awake()
    {
        Trace.ajouterEvt("Debut Session " + PlayerPrefs.GetString("sessionId"),"Jeu en mode " + GameModeManager.CurrentGameMode);
        _correctInstructions = new Deque<Instruction>();
        // Scripts, shapes and the progress arrays must all be ready before chargerNiveau. It
        // indexes scriptNames, passes formeModeles to the grid and sums nbErreurParNiveau for the
        // display.
        ChargerScripts();
        formeModeles = new List<Forme>();
        chargerForme("1920x1080");

        // Defaults to level 0 on the first run. The stored index must stay below both NBNIVEAUX
        // and the number of script paths.
        niveauCourant = PlayerPrefs.GetInt("niveauCourant", 0);

        reussiteParNiveau = new int[NBNIVEAUX];
        for (int i = 0; i < NBNIVEAUX; i++)
        {
            reussiteParNiveau[i] = PlayerPrefs.GetInt("reussiteParNiveau" + i, 0);
        }

        nbErreurParNiveau = new int[NBNIVEAUX];
        for (int i = 0; i < NBNIVEAUX; i++)
        {
            nbErreurParNiveau[i] = PlayerPrefs.GetInt("nbErreurParNiveau" + i, 0);
        }

        // Provisional anchor; TransformToFit moves the code to viewport (0.02, 0.9) once the lines
        // exist.
        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.02f, 0.98f, 10));
        chargerNiveau(niveauCourant);
    }

    /// <summary>
    /// Called at the end of MenuCoroutine after the finished level is marked as won, so the sum
    /// check below already counts it.
    /// </summary>
    public void niveauSuivant()
    {
        // When every level is done the index is not advanced, so the same level is loaded again
        // after the victory popup. After the last level the first one comes next.
        if (reussiteParNiveau.Sum() == NBNIVEAUX)
        {
            Trace.ajouterEvt("Fin Session " + PlayerPrefs.GetString("sessionId"),"Tous les niveaux réussis");
            levelSelectorScript.showPopupVictoire(nbErreurParNiveau.Sum());
        }
        else
        {
            niveauCourant = (niveauCourant + 1) % NBNIVEAUX;
        }
        
        chargerNiveau(niveauCourant);
    }

    public void chargerNiveau(int nouveauNiveau)
    {
        // Clears the old code lines and drawings before the new script's lines are created.
        eraseAffichage();
        
        quartImages.sprite = spritesQuartImages[nouveauNiveau];
        // A zero duration makes the image transparent at once.
        quartImages.CrossFadeAlpha(0.0f, 0.0f, false);

        niveauCourant = nouveauNiveau;
        PlayerPrefs.SetInt("niveauCourant", niveauCourant);
        _gameState = GameState.Playing;
        _currentMovementCount = 0;
        // New deques drop any instructions and moves left over from the previous level.
        _correctInstructions = new Deque<Instruction>();
        ObjectMovementsQueue = new Deque<KeyValuePair<int, MovementGroup>>();
        ObjectMovements = new Deque<KeyValuePair<int, MovementGroup>>();
        
        var scriptName = scriptNames[niveauCourant];
        string fullScriptName = "";
        fullScriptName = scriptName + ScriptExtension;
        var source = afficherSourceScript(fullScriptName);
        
        // Built from the level's path without extension.
        var gridConfiguration = new GridConfiguration(scriptName);
        GridScript.GridConfig = gridConfiguration;
        GridScript.Interpreter = this;
        // Config and interpreter reference are set before initialise.
        GridScript.initialise(formeModeles);
        
        // The script is parsed from the text already read, which may have come from a URL.
        var lexer = new TangibleScriptCSharpLexer(new AntlrInputStream(source));
        lexer.AddErrorListener(new DebugErrorListener<int>());
        var parser = new TangibleScriptCSharpParser(new CommonTokenStream(lexer));
        parser.AddErrorListener(new DebugErrorListener<IToken>());
        var visitor = new EvaluationVisitor(gridConfiguration);
        // fileInput is the entry rule; the visitor turns its tree into the ordered instruction
        // list.
        var instructions = visitor.Evaluate(parser.fileInput());
        _uncheckedInstructions = new Deque<Instruction>(instructions); //  clone instructions in case we need to reload the level
        // The trace records the script path and how many instructions it produced.
        Trace.ajouterEvt("Debut niveau " + niveauCourant, scriptName + "(" + _uncheckedInstructions.Count() + ")");

        levelSelectorScript.miseAJourNiveau(niveauCourant);
        nbErreurNiveauCourant = 0;
        // Refreshes the total from the saved counts; the current attempt starts at 0.
        miseAJourAffichageNbErreur();
    }

    /// <summary>
    /// Builds one path per filesToLoad entry. On desktop, "niveau1.tsc" becomes
    /// &lt;StreamingAssets&gt;/niveau1. On mobile, the first two dot-separated parts are kept, so
    /// it becomes &lt;StreamingAssets&gt;/niveau1.tsc.
    /// </summary>
    private void ChargerScripts()
    {
        scriptNames = new List<string>();
        for(int i = 0; i < filesToLoad.Length; i++) {
            string filename = "";
            // On Android the StreamingAssets path is a URL inside the package. The file readers
            // therefore switch to UnityWebRequest whenever a path contains "://".
            if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Android, iOS
                filename = Path.Combine(Application.streamingAssetsPath, filesToLoad[i].Split('.')[0] + '.' + filesToLoad[i].Split('.')[1]);
            }
            else
                // ordinateur
            {
                filename = Path.Combine(Application.streamingAssetsPath, filesToLoad[i].Split('.')[0]);
            }
            scriptNames.Add(filename);
        }
        // scriptNames has exactly as many entries as filesToLoad, so this only triggers when that
        // array is empty.
        if (scriptNames.Count == 0)
        {
            throw new Exception("No scripts were found in the StreamingAssets folder.");
        }
    }

    /// <summary>
    /// Reads the whole script, then lays out one child TextMesh per '\n'-separated line, top to
    /// bottom. Line N of the script is child N-1, which the LineNumber - 1 lookups elsewhere rely
    /// on. Returns the raw text for parsing.
    /// </summary>
    private string afficherSourceScript(string scriptName)
    {
        var interpret = GameObject.FindGameObjectWithTag("Interpret");

        interpret.transform.position = new Vector3(-10, 20, 0);
        interpret.transform.localScale = new Vector3(1, 1, 1);
        
        // Removes the previous level's code lines before the new ones are instantiated with the
        // same tag.
        var CODE = GameObject.FindGameObjectsWithTag("CODE");
        for (int i = 0; i < CODE.Length; i++)
        {
            Destroy(CODE[i].GetComponent<TextMesh>());
            Destroy(CODE[i]);
        }
        String fileContent = "";
        // Paths with a scheme are fetched with a web request; plain paths are read from disk.
        if (scriptName.Contains("://") || scriptName.Contains(":///")) {
            UnityWebRequest www = UnityWebRequest.Get (scriptName);
            www.SendWebRequest ();
            while(!www.isDone) {} // wait until the file is downloaded
            fileContent = www.downloadHandler.text;
            www.Dispose();
        }
        else {
            fileContent = File.ReadAllText(scriptName);
        }
            
        var codeLine = Resources.Load("Prefabs/CodeLine");
        for (int i = 0; i < fileContent.Split('\n').Length; i++)
        {
            var line = Instantiate(codeLine) as GameObject;
            if (line == null)
            {
                continue;
            }

            line.transform.parent = transform;
            // For example, the third line (i = 2) sits 0.44 units below the container's origin.
            line.transform.localPosition = Vector3.down * LineSpacing * i;
            line.tag = "CODE";

            var text = line.GetComponent<TextMesh>();
            String lineText = fileContent.Split('\n')[i];
            // Tabs are replaced for display only; the parser receives the original text with its
            // tabs.
            lineText = lineText.Replace("\t", "|   ");
            text.text = lineText;
            text.characterSize = CharSize;
            text.color = DefaultLineColor;
        }
        
        // Runs after all lines exist, because the scale depends on the container's width.
        TransformToFit();
        return fileContent;
    }

    // Update is called once per frame
    void Update()
    {
        // In Automatic mode a tangible instruction stays at the front while its moves are applied
        // one per pass. This check therefore restarts the coroutine for each single move.
        if (this._currentCoroutine == null && this._uncheckedInstructions.Count > 0 && this._gameState == GameState.Playing)
        {
            this._currentCoroutine = StartCoroutine(ProcessNextInstruction());
        }

        if (this._currentCodeLine == null)
        {
            return;
        }
        
        // diff is how far the current line sits from the viewport's vertical middle. For example,
        // a line at viewport y 0.8 gives -0.3. The container only moves when it overflows the
        // screen on the side the line is on: past the top when the line is above the middle, past
        // the bottom when it is below. It then eases each frame toward a position shifted by diff.
        if (this._currentCodeLine.color != this.FailedLineColor)
        {
            var diff = 0.5f - Camera.main.WorldToViewportPoint(this._currentCodeLine.transform.position).y;
            var bounds = this.gameObject.Bounds();
            var botMaxViewPoint = Camera.main.WorldToViewportPoint(bounds.max);
            var botMinViewPoint = Camera.main.WorldToViewportPoint(bounds.min);
            if ((botMaxViewPoint.y > 1 && diff < 0) || (botMinViewPoint.y < 0 && diff > 0))
            {
                var newPos = new Vector3(this.transform.position.x, this.transform.position.y + diff, this.transform.position.z);
                this.transform.position = Vector3.Lerp(this.transform.position, newPos, Time.deltaTime * 25);
            }
        }
    }
    
    /// <summary>
    /// Returns false for any other instruction kind. Assignments need no move from the player, so
    /// they complete at once.
    /// </summary>
    private bool HandleAssignInstruction(Instruction instruction)
    {
        if(!(instruction is AssignInstruction)) return false;
        
        this.OnInstructionSuccess();
        return true;
    }

    /// <summary>
    /// Returns false only for non-tangible instructions; returning true without a change means the
    /// instruction stays pending for the next pass.
    /// </summary>
    private bool HandleTangibleInstruction(Instruction instruction)
    {
        if(!(instruction is TangibleInstruction tangibleInstruction)) return false;

        var tangibleObject = TangibleObjectScript.FindTangibleObject(tangibleInstruction.ObjectNumber);
        var incomingMovementGroup = tangibleInstruction.MovementGroup;

        // In Automatic mode this ends the instruction after its moves are applied. With a count of
        // 3, the passes apply moves 1, 2 and 3, and the fourth pass resets the counter and
        // succeeds. In the other modes the counter stays 0, so this only passes for groups with a
        // count of zero or less.
        if (!(this._currentMovementCount < incomingMovementGroup.MovementCount))
        {
            this._currentMovementCount = 0;
            this.OnInstructionSuccess();
            return true;
        }
        
        if (GameModeManager.CurrentGameMode == GameMode.Automatic)
        {
            tangibleObject.ApplyMovement(incomingMovementGroup.Movement, false);
            this._currentMovementCount++;
            return true;
        }
        
        // Modes other than Automatic, StepByStep and Permissif never complete a tangible
        // instruction here.
        if (GameModeManager.CurrentGameMode != GameMode.StepByStep && GameModeManager.CurrentGameMode != GameMode.Permissif)
            return true;
            
        // With no queued move, the instruction simply waits for the player.
        if (this.ObjectMovementsQueue.Count <= 0)
            return true;
            
        var currentObjectMovement = this.ObjectMovementsQueue.GetAtFront();

        // The oldest queued group must name the same object and the same movement. If the player
        // moved object 2 right five times and the instruction asks for three, the group keeps 2.
        // Those extra moves are then dropped when OnInstructionSuccess clears the queue.
        if (currentObjectMovement.Key == tangibleInstruction.ObjectNumber &&
            currentObjectMovement.Value.Movement == incomingMovementGroup.Movement)
        {
            if (currentObjectMovement.Value.MovementCount >= incomingMovementGroup.MovementCount)
            {
                currentObjectMovement.Value.MovementCount -= incomingMovementGroup.MovementCount;
                if (currentObjectMovement.Value.MovementCount == 0)
                {
                    this.ObjectMovementsQueue.RemoveFromFront();
                }

                this.OnInstructionSuccess();
            }
            else if (this.ObjectMovementsQueue.Count > 1)
            {
                this.OnInstructionFailed(tangibleInstruction);
            }
        }
        else
        {
            this.OnInstructionFailed(tangibleInstruction);
        }

        return true;
    }

    private bool HandleStatFrontInstruction(Instruction instruction)
    {
        // Result rule: -1 when the cell in front does not exist, 0 when it is empty, otherwise the
        // number of an object occupying it. The last match in TangibleObjectScript.List() wins.
        var resultat = 0;
        
        if(!(instruction is DevantInstruction devantInstruction)) return false;
        
        var objetCourant = TangibleObjectScript.FindTangibleObject(devantInstruction.NumeroObjet);
        var TangPos = GridScript.getPosition(objetCourant.OccupiedCell);
        var posDevant = calculDevant(TangPos,objetCourant._objectRotation);
        var celluleDevant = GridScript.getCellAt(posDevant);

        if (celluleDevant == null)
            resultat = -1;
        else
        {
            foreach (TangibleObjectScript tangObj in TangibleObjectScript.List())
            {
                if (tangObj.OccupiedCell == celluleDevant)
                {
                        resultat = tangObj.TangibleObjectNumber;
                }
            }
        }
        
        devantInstruction.resultat = resultat;

        // This query always completes immediately, whatever it finds.
        OnInstructionSuccess();
        
        return true;
    }

    /// <summary>
    /// Maps a rotation in degrees to the neighboring grid position: 0 is +x and 90 is +y. For
    /// example, (3, 4) at 135 gives (2, 5). Any other angle, such as 360 or -90, returns the input
    /// unchanged.
    /// </summary>
    private Vector2 calculDevant(Vector2 vecteur, int dir)
    {
        float posx = vecteur.x;
        float posy = vecteur.y;
        switch (dir)
        {
            case 0 :
                posx = posx + 1;
                break;
            case 45 :
                posx = posx + 1;
                posy = posy + 1;
                break;
            case 90 :
                posy = posy + 1;
                break;
            case 135 :
                posx = posx - 1;
                posy = posy + 1;
                break;
            case 180 :
                posx = posx - 1;
                break;
            case 225 :
                posx = posx - 1;
                posy = posy - 1;
                break;
            case 270 :
                posy = posy - 1;
                break;
            case 315 :
                posx = posx + 1;
                posy = posy - 1;
                break;
        }
        return new Vector2(posx,posy);
    }

    /// <summary>
    /// Paces Automatic mode at 0.2 s per pass. The handlers only read the front instruction, and
    /// success handlers remove it themselves.
    /// </summary>
    private IEnumerator ProcessNextInstruction()
    {
        if (GameModeManager.CurrentGameMode.Equals(GameMode.Automatic))
        {
            yield return new WaitForSeconds(0.2f);
        }
        var currentInstruction = this._uncheckedInstructions.GetAtFront();
        var requestHandlerChain = new RequestHandlerChain<Instruction>();
        requestHandlerChain.AddHandlers(
            this.HandleAssignInstruction,
            this.HandleTangibleInstruction,
            this.HandleStatFrontInstruction
        );
        requestHandlerChain.Handle(currentInstruction);
        // Clearing the handle lets Update start the next pass.
        this._currentCoroutine = null;
    }

    private void OnInstructionFailed(TangibleInstruction tangibleInstruction)
    {
        // LineNumber is 1-based, hence the -1.
        var codeLine  = GameObject.FindGameObjectsWithTag("CODE")[tangibleInstruction.LineNumber - 1].GetComponent<TextMesh>();
        // The trace payload is the line's text, the move counter and the line number, separated by
        // semicolons.
        var code = codeLine.text + ";" + _currentMovementCount + ";" + tangibleInstruction.LineNumber;
        Trace.ajouterEvt("Erreur",code);
        nbErreurNiveauCourant++;
        // The counter was just incremented, so the panel is shown and updated on every failure.
        if (nbErreurNiveauCourant > 0)
        {
            nbErreursNiveau.SetActive(true);
            nbErreursNiveau.GetComponentsInChildren<Text>()[0].text = nbErreurNiveauCourant.ToString();
        }
        miseAJourAffichageNbErreur();
        
        SquareProcessor.reinit = true;
        // Failed stops Update from starting new passes until ResumeCoroutine sets Playing again.
        this._gameState = GameState.Failed;
        this.SquareDetector.Disable();
        var tangibleObject = TangibleObjectScript.FindTangibleObject(tangibleInstruction.ObjectNumber);
        tangibleObject.DefaultColor = true;
        tangibleObject.OccupiedCell.GetComponent<Shaker>().Shake();
        
        if (!GameModeManager.CurrentAideVisuelleCodeType.Equals(AideVisuelCodeType.Aucune))
        {
            // Update stops scrolling while this line keeps FailedLineColor.
            this._currentCodeLine = this.GetComponentsInChildren<TextMesh>()[tangibleInstruction.LineNumber - 1];
            this._currentCodeLine.color = this.FailedLineColor;
        }
        StartCoroutine(ResumeCoroutine());
    }

    /// <summary>
    /// Waits 2 s after a failure, then undoes moves. Only StepByStep and Permissif have a branch;
    /// HandleTangibleInstruction reports failures only in those two modes.
    /// </summary>
    IEnumerator ResumeCoroutine()
    {
        yield return new WaitForSeconds(2);

        if (GameModeManager.CurrentGameMode == GameMode.StepByStep)
        {
            // StepByStep undoes the full history from newest to oldest, one reversed move per
            // entry, 0.1 s apart. For example, A right, A right, B up is undone as the reverses of
            // B up, A right, A right. Restart then replays the level from its first instruction.
            this.ObjectMovementsQueue.Clear();
            this.ObjectMovementsQueue.AddManyToBack(this.ObjectMovements);

            while (this.ObjectMovementsQueue.Count > 0)
            {
                var lastObjectMovement = this.ObjectMovementsQueue.RemoveFromBack();
                var tangibleObject = TangibleObjectScript.FindTangibleObject(lastObjectMovement.Key);
                tangibleObject.DrawColor = Color.clear;
                yield return new WaitForSeconds(0.1f);
                tangibleObject.ApplyMovement(lastObjectMovement.Value.Movement.Reverse(), false);
            }

            TangibleObjectScript.List().ForEach(script => script.DrawColor = script.InitialColor);
            this.Restart();
            this._gameState = GameState.Playing;
            this.SquareDetector.Enable();
        }
        else if (GameModeManager.CurrentGameMode == GameMode.Permissif)
        {
            // Permissif only undoes the moves still queued, which are the moves made since the
            // last success because each success clears the queue. Each group is reversed
            // MovementCount times, and completed instructions are kept.
            while (this.ObjectMovementsQueue.Count > 0)
            {
                var lastObjectMovement = this.ObjectMovementsQueue.RemoveFromBack();
                var tangibleObject = TangibleObjectScript.FindTangibleObject(lastObjectMovement.Key);
                tangibleObject.DrawColor = Color.clear;

                for (var i = 0; i < lastObjectMovement.Value.MovementCount; i++)
                {
                    yield return new WaitForSeconds(0.1f);
                    tangibleObject.ApplyMovement(lastObjectMovement.Value.Movement.Reverse(), false);
                }
            }

            TangibleObjectScript.List().ForEach(script => script.DrawColor = script.InitialColor);
            this._gameState = GameState.Playing;
            this.SquareDetector.Enable();
        }
    }

    /// <summary>
    /// Moves completed instructions back in front in their original order. Completed [i1, i2] with
    /// pending [i3] gives pending [i1, i2, i3]. The move history is also cleared.
    /// </summary>
    private void Restart()
    {
        this.ObjectMovements.Clear();
        while (this._correctInstructions.Count != 0)
        {
            this._uncheckedInstructions.AddToFront(this._correctInstructions.RemoveFromBack());
        }
        TangibleObjectScript.List().ForEach(script => script.DrawColor = script.InitialColor);
        this._gameState = GameState.Playing;
        this.SquareDetector.Enable();
    }

    private void OnInstructionSuccess()
    {
        // Removes the front instruction, which the handlers only peeked at.
        var currentInstruction = this._uncheckedInstructions.RemoveFromFront();
        var codeLine = this.GetComponentsInChildren<TextMesh>()[currentInstruction.LineNumber - 1];
        var code = codeLine.text + ";" + _currentMovementCount + ";" + currentInstruction.LineNumber;
        Trace.ajouterEvt("Instruction reussie",code);
        this._correctInstructions.AddToBack(currentInstruction);
        if (GameModeManager.CurrentGameMode.Equals(GameMode.Automatic) || GameModeManager.CurrentGameMode.Equals(GameMode.StepByStep) || GameModeManager.CurrentGameMode.Equals(GameMode.Permissif))
        {
            var codeLineTexts = this.GetComponentsInChildren<TextMesh>();
            var index = currentInstruction.LineNumber - 1;
            if (index < codeLineTexts.Length)
            {
                this._currentCodeLine = codeLineTexts[index];
                if (!GameModeManager.CurrentAideVisuelleCodeType.Equals(AideVisuelCodeType.Aucune))
                {
                    this._currentCodeLine.color = this.SucceedLineColor;
                }
            }

            // Under ActionsFaitesEtAFaire, the line of the next pending instruction is highlighted
            // as well.
            if (GameModeManager.CurrentAideVisuelleCodeType.Equals(AideVisuelCodeType.ActionsFaitesEtAFaire) &&
                !this._uncheckedInstructions.isEmpty())
            {
                var nextInstruction = this._uncheckedInstructions.GetAtFront();
                if (nextInstruction != null)
                {
                    var nextIndex = nextInstruction.LineNumber - 1;
                    if (nextIndex < codeLineTexts.Length)
                    {
                        codeLineTexts[nextIndex].color = this.CurrentLineColor;
                    }
                }
            }
        }

        // Leftover moves are discarded, so the next instruction can only match moves made after
        // this success.
        this.ObjectMovementsQueue.Clear();
        
        // Only the last instruction reaches the victory sequence below.
        if (this._uncheckedInstructions.Count > 0) return;

        this._gameState = GameState.Succeed;
        this.SquareDetector.Disable();
        // reussiteParNiveau is only set later in MenuCoroutine, so it is still 0 here on a level's
        // first win.
        if (this.reussiteParNiveau[this.niveauCourant] == 0)
        {
            quartImages.CrossFadeAlpha(1.0f, 1.0f, false);    
        }
        
        this.GetComponentsInChildren<TextMesh>().ToList().ForEach(mesh =>
        {
            mesh.color = this.SucceedLineColor;
        });
        // Destroys every listed TangibleObjectScript component.
        TangibleObjectScript.List().ForEach(Object.Destroy);

        // Random.Range(1f, 1f) always gives 1, so every cell starts its effect after one second.
        GameObject.FindGameObjectsWithTag("Cell").ToList().ForEach(cell => StartCoroutine(ApplyVictoryEffect(cell, Random.Range(1f, 1f))));

        // The menu step runs after 4 s, which is before the cells' 5 s self-destruction (1 s delay
        // plus 4 s).
        StartCoroutine(MenuCoroutine(4));
    }

    /// <summary>
    /// Children are destroyed before the wait, so the recoloring afterwards only finds renderers on
    /// the cell itself. Both gravity assignments happen in the same frame, so the body ends with a
    /// gravity scale of 0.8. The impulse is x in [-3, 3] and y in [0, 6], with torque in [-3, 3].
    /// </summary>
    private static IEnumerator ApplyVictoryEffect(GameObject cell, float delay)
    {
        for (var i = 0; i < cell.transform.childCount; i++)
        {
            Destroy(cell.transform.GetChild(i).gameObject);
        }

        yield return new WaitForSeconds(delay);

        var rb = cell.AddComponent<Rigidbody2D>();
        var yeetStrength = 3f;
        
        rb.gravityScale = 0f;
        rb.useAutoMass = true;
        var randomColor = Random.ColorHSV(0, 1, 0.3f, 0.7f, 0.4f, 0.8f);
        var trailRenderer = cell.GetComponent<TrailRenderer>();
        trailRenderer.enabled = true;
        // Trail duration and start width are both 0.3 × the cell's x scale; a scale of 2 gives
        // 0.6.
        trailRenderer.time = trailRenderer.startWidth = cell.transform.localScale.x * 0.3f;
        trailRenderer.material.SetColor("_Color", randomColor);
        cell.GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(spriteRenderer =>
        {
            spriteRenderer.color = randomColor;
        });
        cell.GetComponentsInChildren<TextMesh>().ToList().ForEach(textMesh =>
        {
            textMesh.color = randomColor;
        });
        rb.gravityScale = 0.8f;
        rb.AddForce(new Vector2(Random.Range(-yeetStrength, yeetStrength), Random.Range(0, yeetStrength*2f)), ForceMode2D.Impulse);
        rb.AddTorque(Random.Range(-yeetStrength, yeetStrength), ForceMode2D.Impulse);
        Destroy(cell, 4);
    }

    /// <summary>
    /// After the wait, clears the display and saves the result, then loads the next level. The
    /// branch below runs only on replays once every level is won.
    /// </summary>
    private IEnumerator MenuCoroutine(float secondsToWaitFor)
    {
        yield return new WaitForSeconds(secondsToWaitFor);
        eraseAffichage();
        Trace.ajouterEvt("Fin niveau " + niveauCourant, "succes");

        if (reussiteParNiveau.Sum() == NBNIVEAUX)
        {
            // This starts out_old as 0, so no improvement is reported unless this replay had fewer
            // errors than the level's stored count.
            var out_old = 0;
            var count_old = 0;
            var i = 0;
            
            if (nbErreurNiveauCourant < nbErreurParNiveau[niveauCourant])
            {
                for (i = 0; i < NBNIVEAUX; i++)
                {
                    count_old += PlayerPrefs.GetInt("nbErreurParNiveau" + i, 0);
                }

                // The tier is the first threshold index whose value is not below the total. For
                // example, thresholds [5, 10, 20] and a total of 12 give tier 2; a total above
                // every threshold gives the array length.
                for (i = 0; i < levelSelectorScript.seuilErreur.Length && count_old > levelSelectorScript.seuilErreur[i];
                    i++)
                {
                }

                out_old = i;
            }

            
            // Replaces this level's stored count with the current one. A stored total of 12, a
            // stored level count of 4 and a new count of 1 give 9.
            count_old = (count_old - nbErreurParNiveau[niveauCourant]) + nbErreurNiveauCourant;

            for (i = 0; i < levelSelectorScript.seuilErreur.Length && count_old > levelSelectorScript.seuilErreur[i]; i++)
            {
            }
           
            if (nbErreurNiveauCourant < nbErreurParNiveau[niveauCourant])
            {
                nbErreurParNiveau[niveauCourant] = nbErreurNiveauCourant;
                PlayerPrefs.SetInt("nbErreurParNiveau" + niveauCourant, nbErreurParNiveau[niveauCourant]);
            }

            // A lower tier than before is reported as an improvement.
            if (out_old > i)
            {
                levelSelectorScript.scoreAmeliore(count_old);
            }
        }

        // A first win stores the count unconditionally; later wins store it only if it is lower.
        if (reussiteParNiveau[niveauCourant] == 0 || nbErreurNiveauCourant < nbErreurParNiveau[niveauCourant])
        {
            nbErreurParNiveau[niveauCourant] = nbErreurNiveauCourant;
            PlayerPrefs.SetInt("nbErreurParNiveau" + niveauCourant, nbErreurParNiveau[niveauCourant]);
        } 
        if (nbErreurNiveauCourant > 0)
        {
            levelSelectorScript.erreurs[niveauCourant].SetActive(true);
        }
        else if (nbErreurNiveauCourant == 0)
        {
            levelSelectorScript.erreurs[niveauCourant].SetActive(false);
        }
        // Marked as won before niveauSuivant so its all-levels check counts this level.
        reussiteParNiveau[niveauCourant] = 1;
        levelSelectorScript.caches[niveauCourant].SetActive(false);
        levelSelectorScript.erreurs[niveauCourant].GetComponentsInChildren<Text>()[0].text = nbErreurNiveauCourant.ToString();
        levelSelectorScript.changerIllustrations();
        PlayerPrefs.SetInt("reussiteParNiveau" + niveauCourant, reussiteParNiveau[niveauCourant]);
        levelSelectorScript.colorVictoryLevelBtn(niveauCourant);
        
        this.niveauSuivant();
        this.SquareDetector.Enable();
        
    }

    /// <summary>
    /// Destroys the code lines, LineContainer objects and PathConnector objects. Unity applies
    /// these destructions at the end of the frame.
    /// </summary>
    private void eraseAffichage()
    {
        GameObject[] instructions = GameObject.FindGameObjectsWithTag("CODE");
        foreach (var t in instructions)
        {
            Destroy(t);
        }

        GameObject[] formes = GameObject.FindGameObjectsWithTag("LineContainer");

        foreach (var t in formes)
        {
            Destroy(t);
        }
        
        GameObject[] connecteurs = GameObject.FindGameObjectsWithTag("PathConnector");

        foreach (var t in connecteurs)
        {
            Destroy(t);
        }
    }
    
    /// <summary>
    /// Anchors the code at viewport (0.02, 0.9) and scales it to 30% of the screen width. For
    /// example, if 30% of the width is 6 world units and Width() returns 12, the scale is
    /// multiplied by 0.5.
    /// </summary>
    private void TransformToFit()
    {
        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.02f, 0.9f, 10));
        var scale = Vector3.Distance(Camera.main.ViewportToWorldPoint(Vector3.zero), Camera.main.ViewportToWorldPoint(Vector3.right * 0.3f)) / this.gameObject.Width();
        gameObject.transform.localScale *= scale;
    }

    /// <summary>
    /// Merges a move into the back group when it repeats that group's object and movement. For
    /// example, A right, A right, B up queues (A, right, 2) and (B, up, 1), while the history gets
    /// three entries. A merged move adds the queue's shared group to the history, so later
    /// decrements show in both.
    /// </summary>
    public void RegisterMovement(int tangibleObjectNumber, Movement movement)
    {
        if (this.ObjectMovementsQueue.Count > 0)
        {
            var lastObjectMovement = this.ObjectMovementsQueue.GetAtBack();
            if (lastObjectMovement.Key == tangibleObjectNumber && lastObjectMovement.Value.Movement == movement)
            {
                lastObjectMovement.Value.MovementCount++;
                this.ObjectMovements.AddToBack(lastObjectMovement);
                return;
            }
        }

        this.ObjectMovementsQueue.AddToBack(new KeyValuePair<int, MovementGroup>(tangibleObjectNumber, new MovementGroup(movement, 1)));
        this.ObjectMovements.AddToBack(new KeyValuePair<int, MovementGroup>(tangibleObjectNumber, new MovementGroup(movement, 1)));
    }

    /// <summary>
    /// Only models whose resolution field equals the given string are kept.
    /// </summary>
    void chargerForme(string resolution)
    {
        var formesFileToLoad = new List<string>();
        foreach (var forme in shapesToLoad)
        {
            formesFileToLoad.Add(Path.Combine(Application.streamingAssetsPath,Path.Combine("forme",forme + ".json")));
        }

        foreach (var file in formesFileToLoad)
        {
            ajouterFormeModele(file, resolution);
        }
    }

    /// <summary>
    /// Reads resolution, numero, precision and the sommets list of x/y points. A file for another
    /// resolution returns before anything is added.
    /// </summary>
    void ajouterFormeModele(string nomFichier, string resolution)
    {
        JSONObjectLibrary.JSONObject formeJson;
        if (nomFichier.Contains("://") || nomFichier.Contains(":///")) {
            UnityWebRequest www = UnityWebRequest.Get (nomFichier);
            www.SendWebRequest ();
            while(!www.isDone) {} // wait until the file is downloaded
            formeJson = new JSONObjectLibrary.JSONObject(www.downloadHandler.text, -2, false, false);
            www.Dispose();
        }
        else
        {
            formeJson = new JSONObjectLibrary.JSONObject(File.ReadAllText(nomFichier), -2, false, false);
        }
        
        
        var res = formeJson.GetField("resolution").str;

        if (!resolution.Equals(res)) return;
        
        var numero = (int) formeJson.GetField("numero").i;

        var prec = formeJson.GetField("precision").f;

        var sommets = new List<Sommet>();

        foreach (var sommetJson in formeJson["sommets"].list)
        {
            double x = sommetJson.GetField("x").f;

            double y = sommetJson.GetField("y").f;
            
            sommets.Add(new Sommet(x, y));
        }

        var curForme = new Forme(sommets);
        curForme.precision = prec;
        curForme.numeroObjet = numero;
        
        formeModeles.Add(curForme);
    }

    public void miseAJourAffichageNbErreur()
    {
        // Sums only saved counts, not the attempt in progress.
        nbErreurTotalText.text = nbErreurParNiveau.Sum().ToString();
    }

    /// <summary>
    /// Returns the array itself, so any change a caller makes affects this component's state.
    /// </summary>
    public int[] getErreursParNiveau()
    {
        return nbErreurParNiveau;
    }

    public int[] getReussiteParNiveau()
    {
        return reussiteParNiveau;
    }
    
    public int getNiveauCourant()
    {
        return niveauCourant;
    }
}
