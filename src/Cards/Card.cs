/*
 * A card by id: its type and charge time are read from CardsConfig on each use, and StartCharge
 * makes IsCharging true for chargeTime seconds of game time.
 */
using System;
using Entities;
using UnityEngine;

namespace Cards
{
    [Serializable]
    public class Card
    {
        public string id;

        private float chargedAt;

        public EntityType type => CardsConfig.GetCard(id).type;

        public bool IsCharging => Time.time < chargedAt;

        public void StartCharge()
        {
            chargedAt = Time.time + CardsConfig.GetCard(id).chargeTime;
        }
    }
}
