/*
 * A unit on the field, filled by Init from its card config and team. Teleport sets position and
 * destination together, Request_MoveTo sets only the destination, and each Update steps toward it
 * at moveSpeed units a second. TakeDamage subtracts hp; at zero or below it raises OnDeath, leaves
 * the battle list and destroys its object. A click on its collider selects it, and only unit cards
 * make it Attackable.
 */
using System;
using Abilities;
using Cards;
using Cores;
using UnityEngine;

namespace Entities
{
    public class Entity : MonoBehaviour
    {
        public string ID { get; private set; }

        public EntityType type;

        public EntityTeam Team { get; private set; }

        /// <summary>
        /// x is the minimum range, y the maximum.
        /// </summary>
        public Vector2 attackRange;

        public Transform shadow;

        private Config_Card config;

        private float hp;

        private Vector2 destination;

        public event Action<Entity> OnDeath;

        public bool Attackable => config is ICanAttack;

        public bool UseAttackMinRange => attackRange.x > 0;

        public float SeekRadius => config.seekRange;

        public bool Movable => config.moveSpeed > 0;

        public void Init(Config_Card config, EntityTeam team)
        {
            this.config = config;
            name = ID = config.id;
            type = config.type;
            attackRange = config.atkRange;
            hp = config.hp;
            Team = team;
        }

        public void Teleport(Vector2 position)
        {
            transform.position = position;
            destination = position;
        }

        public void Request_MoveTo(Vector2 position)
        {
            destination = position;
        }

        private void Update()
        {
            // At moveSpeed 2 and a 0.02 s frame it steps 0.04 units, and it lands exactly on the
            // destination once nearer than that.
            transform.position = Vector2.MoveTowards(transform.position, destination, config.moveSpeed * Time.deltaTime);
        }

        public void TakeDamage(float damage)
        {
            hp -= damage;
            if (hp > 0) return;

            OnDeath?.Invoke(this);
            TDGame.Battle.Entities.Remove(this);
            Destroy(gameObject);
        }

        private void OnMouseUpAsButton()
        {
            SelectHandler.Main.Select(this);
        }
    }
}
