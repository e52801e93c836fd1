// The host: does what the Unity editor and player do for this game. It builds the five scenes and the
// prefabs in code from the game's own classes, with every field that the scripts read set; the data
// comes from the files under src/Resources. It plays one input line a frame.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Cached across scene loads because it is static and Engine.Prefab keeps it out of the scene's
    /// objects, so it is built on the first First_Scene build and later loads only reuse it.
    /// </summary>
    static GameObject buttonPrefab;

    /// <summary>Registers the scenes in build order and loads scene 0, as the program's start does.</summary>
    public static void Boot()
    {
        // Clearing first lets Boot run again without duplicate entries; the order of the Adds sets
        // the build indexes: Main_Menu 0, Intro 1, First_Scene 2, Game_Over 3, Ending 4.
        Engine.scenes.Clear();
        Engine.scenes.Add(("Main_Menu", MainMenu));
        Engine.scenes.Add(("Intro", Intro));
        Engine.scenes.Add(("First_Scene", FirstScene));
        // Game_Over gets only the menu controller and save handler, with no player object and no
        // buttons.
        Engine.scenes.Add(("Game_Over", () => Menu(null)));
        Engine.scenes.Add(("Ending", Ending));
        // Engine.Boot loads index 0, so MainMenu builds first.
        Engine.Boot();
    }

    /// <summary>
    /// One input line: key names held for the frame, "xN" to repeat it N frames, "mouse DX DY",
    /// "click NAME" (a button's object name or label), "pos NAME" (prints, no frame), empty for idle.
    /// </summary>
    public static void Play(string line)
    {
        // Splitting drops empty entries, so a blank line gives no words, the switch takes the
        // default case with nothing to add, and one idle frame runs.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        // The first word of the form x followed by digits, such as x3, is the repeat count; a lone
        // x is not one, so it stays and is read as the key X.
        string repeat = words.FirstOrDefault(w => w.Length > 1 && w[0] == 'x' && w.Skip(1).All(char.IsDigit));
        if (repeat != null) words.Remove(repeat);
        // Example: "click Novo jogo x2" leaves words [click, Novo, jogo], so rest is "Novo jogo"
        // and two frames follow the click.
        string rest = string.Join(' ', words.Skip(1));
        // Keys and mouse movement are reset for every line and kept for all of its repeated
        // frames. Because Engine.Frame copies held into heldBefore, "space x3" makes
        // GetKeyDown(Space) true on the first frame only.
        Input.held.Clear();
        Input.mouseX = Input.mouseY = 0;
        switch (words.FirstOrDefault())
        {
            // This prints the world position of the first scene object with that name and returns
            // before any frame runs; prefabs are not among Engine.Objects.
            case "pos":
                var found = Engine.Objects.FirstOrDefault(o => o.name == rest);
                Console.WriteLine(found == null ? "objeto não encontrado: " + rest : $"{rest}: {found.transform.position}");
                return;
            case "click":
                // Only objects active in the hierarchy are searched, in creation order, and a
                // button matches by its object name or by the text of its first active label. A
                // button under an inactive parent, such as the route buttons, cannot be clicked
                // until that parent is shown.
                var button = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>())
                    .FirstOrDefault(b => b != null && (b.name == rest || b.GetComponentInChildren<TMP_Text>()?.text == rest));
                if (button == null)
                {
                    Console.Error.WriteLine("botão não encontrado ou escondido: " + rest);
                    return;
                }
                // The listeners run once, before the frames; a repeat count adds frames but not
                // clicks.
                button.onClick.Invoke();
                break;
            case "mouse":
                // The invariant culture makes "1.5" parse the same under any locale; both values
                // fall back to 0 on the next line.
                Input.mouseX = float.Parse(words[1], CultureInfo.InvariantCulture);
                Input.mouseY = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            default:
                foreach (var word in words)
                {
                    // Parsing ignores case, so "w" holds KeyCode.W and "space" holds Space;
                    // unknown words are reported and skipped, and the frame still runs.
                    if (Enum.TryParse(word, true, out KeyCode key)) Input.held.Add(key);
                    else Console.Error.WriteLine("tecla desconhecida: " + word);
                }
                break;
        }
        // The loop stops early once a frame calls Application.Quit: with x5 and a quit on the
        // second frame, only two frames run.
        for (int i = repeat == null ? 1 : int.Parse(repeat[1..]); i > 0 && !Application.quitting; i--)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, so the child keeps a zero local position
    /// under its parent. During a scene build, SetActive prints nothing and Wake waits until the
    /// build ends.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, params Type[] types)
    {
        var o = new GameObject(name, types);
        if (parent != null) o.transform.SetParent(parent.transform, false);
        o.SetActive(active);
        return o;
    }

    static TMP_Text Text(string name, GameObject parent)
    {
        return Obj(name, parent).AddComponent<TMP_Text>();
    }

    /// <summary>Gives every text field of the script that is still unset a text object named after it.</summary>
    static void Texts(object script, GameObject parent)
    {
        // Only public fields that are still null get a text, so fields set earlier, such as the UI
        // manager's dialogue texts, are not replaced. Each new text object is a child of parent
        // and is named after its field.
        foreach (var field in script.GetType().GetFields().Where(f => f.FieldType == typeof(TMP_Text) && f.GetValue(script) == null))
        {
            field.SetValue(script, Text(field.Name, parent));
        }
    }

    /// <summary>
    /// The label text object has the same name as the button, so "click" can find it by either the
    /// object name or the label.
    /// </summary>
    static void Btn(string name, GameObject parent, UnityAction click, string label)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        button.onClick.AddListener(click);
        Text(name, button.gameObject).text = label;
    }

    static Enemy Foe(string name)
    {
        // Resources caches each asset per path, so Foe("Uriel") called twice returns the same
        // Enemy. A missing prefab is made once per load; Boot clears that cache.
        var enemy = Resources.Load<Enemy>("Enemies/" + name);
        enemy.enemyPrefab ??= Engine.Prefab(() =>
        {
            // The prefab is an object named after the enemy whose Enemies_Status points back at
            // the same Enemy asset.
            var model = new GameObject(name);
            model.AddComponent<Enemies_Status>().enemyData = enemy;
            return model;
        });
        return enemy;
    }

    /// <summary>
    /// Gives null when there is no such file under Dialogues.
    /// </summary>
    static DialogueObject Lines(string name) => Resources.Load<DialogueObject>("Dialogues/" + name);

    static (Menu_Controller, SaveLoad_Hanlder) Menu(GameObject hero)
    {
        // Every caller gets the one cached Player asset, so the menu, the save handler and
        // First_Scene's scripts all share it.
        var player = Resources.Load<Player>("Player");
        var menu = Obj("MenuController").AddComponent<Menu_Controller>();
        // playerObj and newPlayer both point at the same asset.
        menu.playerObj = menu.newPlayer = player;
        menu.player = hero;
        var save = Obj("SaveLoad").AddComponent<SaveLoad_Hanlder>();
        save.player = player;
        // hero is null in every scene except First_Scene.
        save.playerObject = hero;
        save.menuController = menu;
        return (menu, save);
    }

    static void MainMenu()
    {
        // All four buttons are root objects and active, so each can be clicked by name or label
        // from the first frame.
        var (menu, save) = Menu(null);
        Btn("NewGame", null, menu.NewGame, "Novo jogo");
        Btn("LoadGame", null, save.LoadGame, "Carregar");
        Btn("NextScene", null, menu.NextScene, "Próxima cena");
        Btn("QuitGame", null, menu.QuitGame, "Sair");
    }

    static void Intro()
    {
        var intro = Obj("DialogueHandler").AddComponent<Dialogue_Handler>();
        intro.introDialogue = Lines("Intro");
        // The nine sprites are made in code and named slide1 to slide9, so the printed image line
        // shows which one the container displays.
        intro.images = Enumerable.Range(1, 9).Select(i => new Sprite { name = "slide" + i }).ToArray();
        intro.imageContainer = Obj("Slide").AddComponent<Image>();
        intro.textBox = Text("IntroText", null);
    }

    static void Ending()
    {
        var (menu, _) = Menu(null);
        menu.credits = Obj("Credits");
        menu.credits.AddComponent<Animator>();
    }

    static void FirstScene()
    {
        var player = Resources.Load<Player>("Player");
        // The hero's animator controller and combat.mapAnimator are the same object;
        // combatAnimator is a separate one.
        var mapAnimator = new RuntimeAnimatorController { name = "Map" };

        var hero = Obj("Player");
        hero.tag = "Player";
        // Example: the trigger box centred at (0, 0.55, 30) with size 20×4×2 spans x −10..10, y
        // −1.45..2.55 and z 29..31. From z 1 the hero must move 28 units forward to reach it, and
        // y 0.55 already lies inside.
        hero.transform.position = new Vector3(0f, 0.55f, 1f);
        var move = hero.AddComponent<MovePlayer>();
        hero.AddComponent<Player_Stats>().player = player;
        hero.AddComponent<Animator>().runtimeAnimatorController = mapAnimator;
        // The CharacterController is on the hero itself, so Move shifts the hero's own transform.
        move._controller = hero.AddComponent<CharacterController>();
        move._speed = 5f;
        move._rotationSpeed = 90f;

        var camera = Obj("MainCamera");
        var follow = camera.AddComponent<Camera_Handler>();
        follow.sensX = follow.sensY = 100f;
        follow.cameraOffset = new Vector3(0f, 2f, -4f);
        // Orientation is a child of the hero with a zero local position, so it moves with the
        // hero.
        follow.CameraOrientation = Obj("Orientation", hero).transform;
        follow.player = hero.transform;
        move.mainCamera = camera;
        // The boss camera starts hidden.
        move.bossCamera = Obj("BossCamera", null, false);

        var combat = Obj("CombatHandler").AddComponent<Combat_Handler>();
        combat.transition = Obj("Transition", null, false);
        combat.panel = Obj("TransitionPanel");
        combat.panel.AddComponent<Animator>();
        combat.panel.AddComponent<TransitionController>();
        combat.mainCamera = camera;
        combat.angelBossModel = Obj("AngelBoss");
        combat.angelBossModel.transform.position = new Vector3(-3f, 0.55f, 36f);
        combat.demonBossModel = Obj("DemonBoss");
        combat.demonBossModel.transform.position = new Vector3(3f, 0.55f, 36f);
        combat.bossCameraPosition = Obj("BossCameraPoint").transform;
        combat.bossCameraPosition.position = new Vector3(0f, 3f, 26f);
        // The enemy spot starts inactive, so nothing placed under it shows until it is activated.
        combat.enemySpot = Obj("EnemySpot", null, false);
        combat.playerObject = hero;
        combat.combatAnimator = new RuntimeAnimatorController { name = "Combat" };
        combat.mapAnimator = mapAnimator;
        combat.enemy = new[] { Foe("Slime"), Foe("Fada") };
        combat.player = player;
        move.combat = combat;

        var trigger = Obj("BossTrigger");
        trigger.tag = "BossTrigger";
        trigger.transform.position = new Vector3(0f, 0.55f, 30f);
        var box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(20f, 4f, 2f);
        combat.bossTrigger = new[] { trigger };

        // Everything built under the combat UI inherits its inactivity: its scripts get Awake only
        // when it is shown, and its texts are not printed until then.
        var ui = combat.combatUI = Obj("CombatUI", null, false);
        var view = ui.AddComponent<UI_Manager>();
        ui.AddComponent<Camera_Position>().CameraPosition = Obj("CombatCameraPoint").transform;
        combat.combatCamera = Obj("CombatCamera", ui);
        view.player = player;
        view.combat = combat;
        view.playerObject = hero;
        view.enemySpot = combat.enemySpot;
        view.buttonSpacing = 5f;
        // Passing RectTransform makes the transform a RectTransform, which the cast on the next
        // line relies on; the rect starts at x 0, y −100 and is 200 wide and 100 high.
        view.skillListUI = Obj("SkillList", ui, true, typeof(RectTransform));
        ((RectTransform)view.skillListUI.transform).rect = new Rect(0f, -100f, 200f, 100f);
        // ??= builds the prefab on the first load only; later loads hand the same prefab to the
        // new UI manager.
        view.buttonPrefab = buttonPrefab ??= Engine.Prefab(() =>
        {
            var button = new GameObject("SkillButton", typeof(RectTransform));
            button.AddComponent<Button>();
            // The Button_Behaviour's text fields point at children of the prefab, so Clone points
            // them at the copy's own children.
            Texts(button.AddComponent<Button_Behaviour>(), button);
            return button;
        });
        view.playerDialogueContainer = Obj("PlayerDialogue", ui, false);
        view.playerDialogueText = Text("PlayerDialogueText", view.playerDialogueContainer);
        view.enemyDialogueContainer = Obj("EnemyDialogue", ui, false);
        view.enemyDialogueText = Text("EnemyDialogueText", view.enemyDialogueContainer);
        // This runs after the two dialogue texts are set, so those two are not duplicated.
        Texts(view, ui);

        var dialogue = Obj("DialogueHandler").AddComponent<Dialogue_Handler>();
        // The dialogue box below is active itself but hidden while the canvas is inactive.
        dialogue.canvas = Obj("DialogueCanvas", null, false);
        dialogue.textContainer = Obj("DialogueBox", dialogue.canvas);
        dialogue.textBox = Text("DialogueText", dialogue.textContainer);
        // The route buttons are hidden twice over, under both this object and the canvas, and
        // "click" skips them until both are active.
        dialogue.buttons = Obj("RouteButtons", dialogue.canvas, false);
        Btn("LawRoute", dialogue.buttons, dialogue.LawRoute, "Lei");
        Btn("ChaosRoute", dialogue.buttons, dialogue.ChaosRoute, "Caos");
        Btn("NeutralRoute", dialogue.buttons, dialogue.NeutralRoute, "Neutro");
        dialogue.dialogueObject = Lines("Boss");
        dialogue.lawDialogue = Lines("Law");
        dialogue.chaosDialogue = Lines("Chaos");
        dialogue.neutralDialogue = Lines("Neutral");
        dialogue.combat = combat;
        dialogue.move = move;
        dialogue.bossLawRoute = new[] { Foe("Abaddon") };
        dialogue.bossChaosRoute = new[] { Foe("Uriel") };
        // The neutral route fights both bosses, Uriel first.
        dialogue.bossNeutralRoute = new[] { Foe("Uriel"), Foe("Abaddon") };
        move.dialogueHandler = dialogue;

        // Passing the hero gives the save handler and the menu the player object, unlike the
        // menu-only scenes.
        var (menu, save) = Menu(hero);
        var pause = menu.PauseMenuUI = Obj("PauseMenu", null, false);
        // Any unset text fields of the menu become children of the pause menu, which starts
        // hidden.
        Texts(menu, pause);
        // The AudioSource's OnEnable runs in the wake that follows the scene build, which prints
        // that the music is playing.
        menu.stageSounds = new[] { Obj("StageMusic").AddComponent<AudioSource>() };
        menu.combatHandler = combat;
        menu.dialogueHandler = dialogue;
        Btn("ContinueGame", pause, menu.ContinueGame, "Continuar");
        Btn("SaveGame", pause, save.SaveGame, "Salvar");
        // In this scene, "click LoadGame" finds only this button, and only while the pause menu is
        // shown.
        Btn("LoadGame", pause, save.LoadGame, "Carregar");
        Btn("QuitGame", pause, menu.QuitGame, "Sair");
    }
}
