// The start: plays the engine's part. It builds what the scene would hold, sets the serialized
// fields as the scene would, then runs the commands read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Cards;
using Cores;
using Entities;
using Indicators;
using Spell;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UX;

/// <summary>
/// Build must run before Run, since Run indexes Cards and clicks at actions.rect, and only Build
/// fills them.
/// </summary>
public static class Scene
{
    /// <summary>The card buttons, one for each config entry.</summary>
    private static readonly List<(Image button, Card card)> Cards = new();

    private static Image actions;

    public static void Main()
    {
        Build();
        // Reads until standard input ends and ReadLine gives null. A command that throws ends the
        // loop, for example one with too few words or a bad number.
        for (string line; (line = Console.ReadLine()) != null;) Run(line, Console.Out);
    }

    public static void Build()
    {
        // Reset and Clear let Build run again from nothing: the engine forgets every earlier
        // object, the time and the input, and card indexes restart at 0.
        Engine.Reset();
        Cards.Clear();
        new GameObject("Camera").AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Game").AddComponent<TDGame>();

        var placer = new GameObject("EntityPlacer").AddComponent<EntityPlacer>();
        placer.indicator = Sprite("Indicator", false).AddComponent<Indicator>();
        // Set finds a private field by its exact name, as gird stands. If the field is renamed,
        // GetField gives null and SetValue throws.
        Set(placer, "gird", Sprite("Grid", false));
        Set(placer, "preview", Preview("Preview"));
        Set(placer, "previewOld", Preview("PreviewOld"));
        Set(placer, "safeColor", new Color(0, 1, 0, 0.5f));
        Set(placer, "unSafeColor", new Color(1, 0, 0, 0.5f));
        Set(placer, "oldColor", new Color(1, 1, 1, 0.3f));

        var select = new GameObject("SelectHandler").AddComponent<SelectHandler>();
        Set(select, "selectedSignal", Sprite("Marker", false).transform);
        Set(select, "attackRangeIndicator", Sprite("AttackRange", false).AddComponent<RangeIndicator>());
        Set(select, "attackMinRangeIndicator", Sprite("AttackMinRange", false).AddComponent<RangeIndicator>());

        var groupSelector = new GameObject("GroupSelector");
        groupSelector.AddComponent<LineRenderer>();
        var group = groupSelector.AddComponent<GroupSelector>();
        group.mainCamera = Camera.main;
        var box = new GameObject("SelectBox");
        box.transform.SetParent(groupSelector.transform);
        // The select box's collider is a trigger, so Physics2D queries skip it. Each Step still
        // sends its enter and exit messages to GroupSelectDetect on the same object.
        group.collider = box.AddComponent<BoxCollider2D>();
        group.collider.isTrigger = true;
        group.detect = box.AddComponent<GroupSelectDetect>();

        // The entity prefab stays inactive, so its own Entity never gets Awake or Update and its
        // collider is never hit. SpawnSystem clones it, and Instantiate points each clone's shadow
        // at the clone's own child.
        var entity = Sprite("Entity", false).AddComponent<Entity>();
        var body = entity.gameObject.AddComponent<BoxCollider2D>();
        body.offset = new Vector2(0, 0.5f);
        body.size = new Vector2(1, 1);
        entity.shadow = new GameObject("Shadow").transform;
        entity.shadow.SetParent(entity.transform);
        entity.shadow.localScale = new Vector3(1, 0.3f, 1);
        Set(new GameObject("SpawnSystem").AddComponent<SpawnSystem>(), "entityPrefab", entity);

        var ui = new GameObject("UIManager").AddComponent<UIManager>();
        var tip = new GameObject("Tip");
        ui.tipView = tip.AddComponent<TipView>();
        Set(ui.tipView, "text", tip.AddComponent<Text>());
        tip.SetActive(false);

        var panel = new GameObject("CardPanel");
        // The panel covers the bottom 120 px of the 1600 px wide screen. Buttons made later lie
        // over it and are hit first.
        panel.AddComponent<Image>().rect = new Rect(0, 0, 1600, 120);
        panel.AddComponent<CardPanel>();

        var actionPanel = new GameObject("EntityActions");
        actions = actionPanel.AddComponent<Image>();
        actions.rect = new Rect(1480, 120, 120, 760);
        actionPanel.AddComponent<EntityActions>().FocusUIs.Add(actionPanel.transform);

        var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        Set(audio, "source", audio.gameObject.AddComponent<AudioSource>());
        Set(audio, "placeClip", new AudioClip { name = "place" });
        Set(audio, "tapClip", new AudioClip { name = "tap" });

        // The first frame loads the card config, which the card buttons are made from.
        Engine.Step();
        var config = GameConfig.Entities;
        foreach (var card in config.units.Concat<Config_Card>(config.traps).Concat(config.spells))
        {
            var button = new GameObject("Card");
            button.transform.SetParent(panel.transform);
            var image = button.AddComponent<Image>();
            // Buttons run left to right, 120 px apart: index 2 sits at x 260 to 360 and y 10 to
            // 110, with its centre at (310, 60).
            image.rect = new Rect(20 + 120 * Cards.Count, 10, 100, 100);
            button.AddComponent<Text>().text = card.id;
            Cards.Add((image, new Card { id = card.id }));
        }
    }

    public static void Run(string line, TextWriter output)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "mouse":
                // Positions are screen pixels: mouse 800 500 is world (0, 0), and mouse 900 500 is
                // world (1, 0).
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                Engine.Step();
                break;
            case "down":
            case "up":
                Input.SetMouseButton((int)Number(words[1]), words[0] == "down");
                Engine.Step();
                break;
            case "wait":
                // Seconds become frames at 0.02 s a frame: wait 1 runs 50 frames, wait 0.5 runs
                // 25, and zero or less runs none.
                for (var frames = Math.Round(Number(words[1]) / Time.deltaTime); frames > 0; frames--) Engine.Step();
                break;
            case "card":
                var (button, card) = Cards[(int)Number(words[1])];
                Click(button.rect, () => CardPanel.Main.Select(card));
                break;
            case "move":
                // Indexes into the battle's entity list. That list is in spawn order and shrinks
                // when an entity dies, so later indexes shift down.
                Click(actions.rect, () => EntityPlacer.Main.StartMove(TDGame.Battle.Entities[(int)Number(words[1])]));
                break;
            case "skill":
                Click(actions.rect, () => EntityPlacer.Main.StartCast(ISpellBase.GetSpell(words[1]), TDGame.Battle.Entities[(int)Number(words[2])]));
                break;
            case "show":
                Engine.Draw(output);
                break;
            default:
                output.WriteLine($"unknown command: {line}");
                break;
        }
    }

    /// <summary>A button's press and release at the rect's centre; the button acts on the release.</summary>
    private static void Click(Rect rect, Action onClick)
    {
        // Clicks the centre of the rect: card button 0, at (20, 10, 100, 100), is clicked at (70,
        // 60).
        Input.mousePosition = new Vector3(rect.x + rect.width / 2, rect.y + rect.height / 2);
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.SetMouseButton(0, false);
        // The handler runs after the release is set but before the Step that sees it, so that
        // frame's code sees both the handler's effect and the mouse-up.
        onClick();
        Engine.Step();
    }

    /// <summary>
    /// Invariant culture, so the decimal point is a dot on any locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static GameObject Sprite(string name, bool active)
    {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The preview's box matches the entity body. PreviewFor puts its centre at the origin plus (0,
    /// 0.5), so an origin of (2, 1) tests the 1×1 box centred at (2, 1.5).
    /// </summary>
    private static EntityPreview Preview(string name)
    {
        var preview = Sprite(name, false).AddComponent<EntityPreview>();
        Set(preview, "offset", new Vector2(0, 0.5f));
        Set(preview, "size", new Vector2(1, 1));
        Set(preview, "sprite", preview.GetComponent<SpriteRenderer>());
        return preview;
    }

    /// <summary>Sets a serialized private field, as the scene file would.</summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
