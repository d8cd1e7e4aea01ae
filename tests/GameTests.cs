/*
 * Drives the game through its text command interface to check card placement, unit moving, spells,
 * selection and formation movement. A fresh scene is built before each test. Input goes through
 * Run as mouse, button, card and wait commands, and world positions become screen pixels through
 * Mouse. Private state of SelectHandler is read by reflection through Field. Tests run one at a
 * time because the scene and the game's singletons are static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cards;
using Cores;
using Entities;
using UnityEngine;
using UX;
using Xunit;

// The engine stand-in and the game keep static state: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene and drives it with the example's commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a freshly built scene.
    /// </summary>
    public GameTests() => Scene.Build();

    private static List<Entity> Entities => TDGame.Battle.Entities;

    private static List<Entity> Selected => Field<List<Entity>>(SelectHandler.Main, "SelectedEntities");

    /// <summary>
    /// Reads a private instance field by name. GetField returns null for a misspelt or renamed
    /// field, and the call then fails with a NullReferenceException rather than a clear message.
    /// </summary>
    private static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    private static void Run(params string[] lines)
    {
        // The commands' text output is thrown away; tests check state directly instead.
        foreach (var line in lines) Scene.Run(line, TextWriter.Null);
    }

    /// <summary>The mouse over the centre of a unit standing at world (x, y).</summary>
    private static string Mouse(int x, int y) => $"mouse {800 + 100 * x} {550 + 100 * y}";

    /// <summary>
    /// A left press and release with no movement between them, which counts as a click rather than
    /// a drag.
    /// </summary>
    private static void Click(int x, int y) => Run(Mouse(x, y), "down 0", "up 0");

    private static void Place(int card, int x, int y) => Run($"card {card}", Mouse(x, y), "down 0", "up 0");

    /// <summary>
    /// A second load keeping the same Entities instance shows that the config is cached after the
    /// first load.
    /// </summary>
    [Fact]
    public async Task StartLoadsTheCardConfigOnce()
    {
        Assert.Equal(EntityType.Spell, CardsConfig.GetCard("fireball").type);
        Assert.Equal(1, CardsConfig.GetCard("archer_tower").atkRange.x);
        var loaded = GameConfig.Entities;
        await GameConfig.LoadCardConfigs();
        Assert.Same(loaded, GameConfig.Entities);
    }

    [Fact]
    public void LevelConfigNumbersDaysByPosition()
    {
        // Day 7 is given on purpose so the test can show that OnValidate overwrites stored numbers
        // with positions starting at 1.
        var level = new LevelConfig { days = new List<DayConfig> { new DayConfig { day = 7 }, new DayConfig() } };
        typeof(LevelConfig).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(level, null);
        Assert.Equal(new[] { 1, 2 }, level.days.Select(d => d.day));
        Assert.Same(level.days[1], level.GetDay(2));
        // Day 2 maps to the second list entry, so day 0 falls before the list and throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => level.GetDay(0));
    }

    [Fact]
    public void PlacingACardSpawnsItsUnitAndStartsTheRecharge()
    {
        Place(0, 1, -1);
        var knight = Assert.Single(Entities);
        Assert.Equal(new Vector2(1, -1), (Vector2)knight.transform.position);
        Assert.Equal(EntityTeam.Player, knight.Team);
        Assert.False(CardPanel.Main.IsSelecting);

        Run("card 0");
        Assert.False(EntityPlacer.Main.InProgress);
        // Right after placing, card 0 is recharging and cannot start a placement; after three
        // seconds of game time it can.
        Run("wait 3", "card 0");
        Assert.True(EntityPlacer.Main.InProgress);
    }

    [Fact]
    public void PlacementOverAUnitStaysOpenAndRightClickCancels()
    {
        Place(0, 0, 0);
        // A placement over an occupied cell does not spawn a unit and stays open until it is
        // clicked on a free spot.
        Place(3, 0, 0);
        Assert.True(EntityPlacer.Main.InProgress);
        Assert.Single(Entities);

        Run(Mouse(2, 0), "down 0", "up 0");
        // Card 3 spawns an enemy unit, and later tests rely on this.
        Assert.Equal(EntityTeam.Enemy, Entities[1].Team);

        Run("card 1", Mouse(-2, 0), "down 1");
        Assert.False(EntityPlacer.Main.InProgress);
        // A right click cancels the placement and hides the tip.
        Assert.False(UIManager.Main.tipView.gameObject.activeSelf);
        Assert.Equal(2, Entities.Count);
    }

    [Fact]
    public void MovingAUnitTeleportsItAndCancellingPutsItBack()
    {
        Place(0, 0, 0);
        Place(1, 2, 0);
        var (knight, soldier) = (Entities[0], Entities[1]);

        Run("move 0", Mouse(-2, 1), "down 0", "up 0");
        Assert.Equal(new Vector2(-2, 1), (Vector2)knight.transform.position);

        Run("move 1", Mouse(-4, 0));
        // While a move is pending, the unit follows the cursor before any click.
        Assert.NotEqual(new Vector2(2, 0), (Vector2)soldier.transform.position);
        Run("down 1");
        Assert.Equal(new Vector2(2, 0), (Vector2)soldier.transform.position);
        Assert.False(EntityPlacer.Main.InProgress);
    }

    /// <summary>
    /// The fireball at world (0,0) with argument 2 kills the enemy at (0,0). It spares the enemy at
    /// (3,0) and the player's knight at (1,0).
    /// </summary>
    [Fact]
    public void FireballKillsTheEnemiesInItsRadiusAndDropsThemFromTheSelection()
    {
        Place(3, 0, 0);
        Run("wait 0.5");
        Place(3, 3, 0);
        Place(0, 1, 0);
        var (inside, outside, knight) = (Entities[0], Entities[1], Entities[2]);
        Click(0, 0);
        Assert.Equal(new[] { inside }, Selected);

        Run("skill fireball 2", Mouse(0, 0), "down 0", "up 0");
        // A destroyed Unity object compares as false, so this checks that the unit was destroyed.
        Assert.False(inside);
        Assert.Equal(new[] { outside, knight }, Entities);
        Assert.Empty(Selected);
        // Exactly one selection signal is left, and it is still alive.
        Assert.True(Field<List<Transform>>(SelectHandler.Main, "selectedSignals").Single());
        Assert.True(Field<RangeIndicator>(SelectHandler.Main, "attackRangeIndicator"));

        Run("card 5", Mouse(3, 0), "down 0", "up 0");
        Assert.Equal(new[] { knight }, Entities);
        Assert.False(CardPanel.Main.IsSelecting);
    }

    [Fact]
    public void ClickSelectsOneAndDoubleClickSelectsAllOfItsKind()
    {
        // Waiting one second lets card 1 recharge so it can be placed again.
        Place(1, 0, 0);
        Run("wait 1");
        Place(1, 2, 0);
        Place(2, -3, 0);
        var ring = Field<RangeIndicator>(SelectHandler.Main, "attackRangeIndicator");
        var minRing = Field<RangeIndicator>(SelectHandler.Main, "attackMinRangeIndicator");

        Click(0, 0);
        Assert.Equal(new[] { Entities[0] }, Selected);
        // One selected unit shows its attack ring, here scaled to 2, and hides the minimum ring
        // when that unit has none.
        Assert.Equal(new Vector3(2, 2, 1), ring.transform.localScale);
        Assert.False(minRing.gameObject.activeSelf);

        Click(0, 0);
        // A second click on the same unit selects every unit of its kind and hides the single-unit
        // ring.
        Assert.Equal(Entities.Take(2), Selected);
        Assert.False(ring.gameObject.activeSelf);

        // A click at this screen point leaves the selection as it was.
        Run("mouse 1540 500", "down 0", "up 0");
        Assert.Equal(2, Selected.Count);

        Click(-3, 0);
        Assert.Equal(new Vector3(8, 8, 1), ring.transform.localScale);
        Assert.Equal(new Vector3(2, 2, 1), minRing.transform.localScale);

        Place(4, 3, -2);
        Click(3, -2);
        Assert.Equal(new Vector3(2, 2, 1), ring.transform.localScale);
        Assert.False(minRing.gameObject.activeSelf);

        Click(5, 2);
        Assert.Empty(Selected);
    }

    [Fact]
    public void BoxDragSelectsThePlayersUnitsInside()
    {
        Place(0, 0, 0);
        Place(1, 2, 0);
        Place(3, 1, 2);
        // The drag covers world x from -1.5 to 3.5 and y from -1.5 to 2.5. The enemy at (1,2) lies
        // inside but is not selected, so only the player's units are picked.
        Run("mouse 650 400", "down 0", "mouse 1150 800", "up 0");
        Assert.Equal(Entities.Take(2), Selected);
        Assert.Equal(2, Field<Dictionary<Entity, Transform>>(SelectHandler.Main, "ShowingSignals").Count);

        // This box, x from -6 to -5, holds no unit, so the selection is cleared.
        Run("mouse 200 700", "down 0", "mouse 300 800", "up 0");
        Assert.Empty(Selected);
    }

    [Fact]
    public void RightClickSendsTheMovableUnitsToFormation()
    {
        Place(0, 0, 0);
        Place(1, 2, 0);
        Place(2, 4, 0);
        SelectHandler.Main.unitOffset = 0;
        Run("mouse 650 400", "down 0", "mouse 1350 800", "up 0");
        Assert.Equal(3, Selected.Count);

        // The unit placed from card 2 stays at (4,0). The other two end at the formation centre
        // (-3,2) and on the first ring at angle 0, one unit to the right.
        Run("mouse 500 700", "down 1", "up 1", "wait 3");
        Assert.Equal(new[] { new Vector2(-3, 2), new Vector2(-2, 2), new Vector2(4, 0) },
            Entities.Select(e => (Vector2)e.transform.position));
    }

    [Fact]
    public void FormationFillsRingsOfSixTwelveAndSoOn()
    {
        SelectHandler.Main.unitOffset = 0;
        // With no offset, ring n has radius n and holds 6n slots. So for 8 units: the centre, six
        // slots at angles 0°, 60° and onward, then (3,1) at radius 2, angle 0.
        var positions = SelectHandler.Main.GetUnitPositions(new Vector2(1, 1), 8);
        Assert.Equal(new Vector2(1, 1), positions[0]);
        for (var i = 1; i <= 6; i++)
        {
            var angle = (i - 1) * Math.PI / 3;
            Assert.Equal(1 + Math.Cos(angle), positions[i].x, 4);
            Assert.Equal(1 + Math.Sin(angle), positions[i].y, 4);
        }
        Assert.Equal(new Vector2(3, 1), positions[7]);
        // Even a count of zero yields the centre position.
        Assert.Single(SelectHandler.Main.GetUnitPositions(new Vector2(1, 1), 0));
    }

    [Fact]
    public void SelectedCardStaysOnlyForClicksOnTheCardPanel()
    {
        // Both clicks land on the card panel, so card 0 stays selected.
        Run("card 0", "mouse 1500 60", "down 0", "up 0", "mouse 550 60", "down 0", "up 0");
        Assert.True(CardPanel.Main.IsSelecting);
        Run("mouse 1540 500", "down 0", "up 0");
        Assert.False(CardPanel.Main.IsSelecting);

        // A right click and a completed placement both clear the selected card.
        Run("card 1", Mouse(3, 3), "down 1");
        Assert.False(CardPanel.Main.IsSelecting);
        Run("card 2", Mouse(3, 3), "down 0", "up 0");
        Assert.False(CardPanel.Main.IsSelecting);
    }
}
