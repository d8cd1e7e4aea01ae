/*
 * Runs the three cursor-driven actions: placing a card's entity, moving an existing entity, and
 * aiming a spell. Each Start method stores its subject, shows a preview or the spell indicator and
 * a tip, and sets InMode and InProgress. Update then follows the mouse each frame and checks
 * whether the spot is valid. A left release on a valid spot calls FinishProgress. A right press,
 * or a held left button over UI, calls CancelProgress. Both paths hide the tip and previews and
 * clear the stored data, so only one action is live at a time.
 */
using System;
using Cards;
using Entities;
using Indicators;
using Spell;
using UX;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cores
{
    public class EntityPlacer : MonoBehaviour
    {
        /// <summary>
        /// Singleton set in Awake; SelectHandler reads Main.InProgress to ignore all selection
        /// while an action runs.
        /// </summary>
        public static EntityPlacer Main;
        /// <summary>
        /// Far-off point the moved entity is teleported to while its preview follows the cursor;
        /// finishing or cancelling teleports it back.
        /// </summary>
        private static readonly Vector2 ParkedPosition = new Vector2(1000, 1000);
        public Indicator indicator;

        /// <summary>
        /// True from a Start call until FinishProgress or CancelProgress; Update returns at once
        /// while it is false.
        /// </summary>
        public bool InProgress { get; private set; }

        public Mode InMode { get; private set; }

        // for place
        public Card CardToPlace { get; private set; }

        // for move
        [SerializeField]
        private GameObject gird;

        [SerializeField]
        private EntityPreview preview;

        [SerializeField]
        private EntityPreview previewOld;

        [SerializeField]
        private Color safeColor;

        [SerializeField]
        private Color unSafeColor;

        [SerializeField]
        private Color oldColor;

        public Entity EntityToMove { get; private set; }

        /// <summary>
        /// Taken before the entity is parked, and restored by CancelProgress.
        /// </summary>
        private Vector3 CancelMovePosition { get; set; }

        public ISpellBase SpellToCast { get; private set; }

        public Card CardToCast { get; private set; }

        private void Awake()
        {
            Main = this;
        }

        private bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

        private void Update()
        {
            if (!InProgress) return;

            // && binds tighter than ||, so this cancels on a right press, or on a held left button
            // while the pointer is over UI.
            if (Input.GetMouseButtonDown(1) || ClickedUI && Input.GetMouseButton(0))
            {
                CancelProgress();
                return;
            }

            var valid = false;

            switch (InMode)
            {
                case Mode.Place:
                case Mode.Move:
                    var mousePosition = (Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                    preview.transform.position = mousePosition;
                    // A spot is valid only off the UI and with no preview collision; the preview
                    // colour is refreshed every frame to show which.
                    valid = !UIManager.IsOverUI && !preview.AnyCollision;
                    preview.SetColor(valid ? safeColor : unSafeColor);
                    break;
                case Mode.CastSkill:
                    var targetPosition = (Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                    indicator.SetPosition(targetPosition);
                    valid = !UIManager.IsOverUI;
                    break;
            }

            // The left release must happen in a valid frame; releasing over an invalid spot leaves
            // the action running.
            if (Input.GetMouseButtonUp(0) && valid) FinishProgress();
        }

        public void StartPlace(Card card)
        {
            CardToPlace = card;

            // The callback draws the card's attack range on the preview, shifted back by the
            // preview offset, so it centres on CurrentPosition, where the entity will be spawned.
            preview.PreviewFor(card.id, null, () => { SelectHandler.Main.ShowAttackRange(card.id, preview.transform, -preview.Offset); });
            gird.SetActive(true);

            // Picks the hint by card type; types without a placement hint, Monster among them,
            // show Unknown.
            switch (card.type)
            {
                case EntityType.Hero:
                    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToSummon);
                    break;
                case EntityType.Minion:
                    UIManager.Main.tipView.Show(UX.TipContext.ChooseHeroToFollow);
                    break;
                case EntityType.Tower:
                    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild);
                    break;
                case EntityType.Special:
                    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild);
                    break;
                case EntityType.Trap:
                    UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
                case EntityType.Spell:
                    UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
                default:
                    UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
            }

            InMode = Mode.Place;
            InProgress = true;
        }

        public void StartMove(Entity entity)
        {
            EntityToMove = entity;
            CancelMovePosition = entity.transform.position;
            preview.PreviewFor(EntityToMove.ID, null, () => { SelectHandler.Main.ShowAttackRange(EntityToMove.ID, preview.transform, -preview.Offset); });
            // A second preview, tinted oldColor, marks the starting spot while the real entity is
            // parked.
            previewOld.PreviewFor(EntityToMove.ID, CancelMovePosition, null);
            previewOld.SetColor(oldColor);

            EntityToMove.Teleport(ParkedPosition);

            UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

            InMode = Mode.Move;
            InProgress = true;
        }

        public void StartCast(Card cardToCast)
        {
            // Resolves the spell from the card id and keeps the card, so FinishProgress can report
            // it to CardPanel.
            StartCast(ISpellBase.GetSpell(cardToCast.id), cardToCast);
        }

        public void StartCast(ISpellBase spell, Entity owner)
        {
            // This overload sets no CardToCast.
            SpellToCast = spell;
            SpellToCast.UseIndicator(indicator);
            indicator.Show();
            SpellToCast.StartCast();
            UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);
            InMode = Mode.CastSkill;
            InProgress = true;
        }

        public void StartCast(ISpellBase spell, Card cardToCast = null)
        {
            SpellToCast = spell;
            CardToCast = cardToCast;

            SpellToCast.UseIndicator(indicator);
            indicator.Show();
            SpellToCast.StartCast();

            UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);
            InMode = Mode.CastSkill;
            InProgress = true;
        }

        private async void FinishProgress()
        {
            // Cleared before the await, so Update stops at once and another Start call may begin
            // while the spawn is pending.
            InProgress = false;

            AudioManager.Main.PlayPlace();
            UIManager.Main.tipView.Hide();
            ReleasePreviews();

            switch (InMode)
            {
                case Mode.Place:
                    // Kept apart, as a new action may start while the spawn is awaited.
                    var card = CardToPlace;
                    // Only a monster card spawns an enemy.
                    await SpawnSystem.Main.Spawn(card.id, card.type, CurrentPosition, card.type == EntityType.Monster);
                    CardPanel.Main.OnPlace(card);
                    card.StartCharge();
                    break;
                case Mode.Move:
                    // Brings the parked entity to the offset cursor point.
                    EntityToMove.Teleport(CurrentPosition);
                    break;
                case Mode.CastSkill:
                    if (CardToCast != null)
                        CardPanel.Main.OnPlace(CardToCast);
                    // The indicator's result point is the cast target; CardPanel is told of the
                    // card before the spell finishes.
                    SpellToCast.FinishCast(indicator.Result.point);
                    ReleaseCastIndicator();
                    break;
            }

            // Runs after the switch, because every branch still reads the stored card, entity or
            // spell; skipped when a new action started during the awaited spawn.
            if (!InProgress) ClearData();
        }

        /// <summary>
        /// Cursor world point minus preview.Offset: a cursor at (3, 2) with an Offset of (0, 0.5)
        /// gives (3, 1.5).
        /// </summary>
        private Vector2 CurrentPosition => (Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition) - preview.Offset;

        private void CancelProgress()
        {
            InProgress = false;

            UIManager.Main.tipView.Hide();
            ReleasePreviews();
            ReleaseCastIndicator();
            // Only StartMove sets this, so only a cancelled move sends an entity back to where it
            // stood.
            if (EntityToMove)
                EntityToMove.Teleport(CancelMovePosition);
            ClearData();
        }

        /// <summary>
        /// Shared by finish and cancel: releases both previews and hides the range rings and the
        /// grid.
        /// </summary>
        private void ReleasePreviews()
        {
            preview.Release();
            previewOld.Release();
            SelectHandler.Main.HideAttackRange();
            gird.SetActive(false);
        }

        private void ReleaseCastIndicator()
        {
            indicator.Hide();
        }

        /// <summary>
        /// Resets every stored subject so the next action starts empty.
        /// </summary>
        private void ClearData()
        {
            // for place
            CardToPlace = null;

            // for move
            EntityToMove = null;

            // for skill
            SpellToCast = null;
            CardToCast = null;
        }

        public enum Mode
        {
            Place,

            Move,

            CastSkill
        }
    }
}
