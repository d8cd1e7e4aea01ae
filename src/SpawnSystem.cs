/*
 * Builds entities from the one prefab set in the scene. Spawn clones the prefab, inits it from the
 * card with that id and the team chosen by isEnemy, teleports it into place and adds it to the
 * battle list, returning an already finished task.
 */
using Cards;
using Cysharp.Threading.Tasks;
using Entities;
using UnityEngine;

namespace Cores
{
    public class SpawnSystem : MonoBehaviour
    {
        public static SpawnSystem Main;

        [SerializeField]
        private Entity entityPrefab;

        private void Awake()
        {
            Main = this;
        }

        public UniTask Spawn(string id, EntityType type, Vector2 position, bool isEnemy)
        {
            var entity = Instantiate(entityPrefab);
            entity.Init(CardsConfig.GetCard(id), isEnemy ? EntityTeam.Enemy : EntityTeam.Player);
            entity.Teleport(position);
            TDGame.Battle.Entities.Add(entity);
            return UniTask.CompletedTask;
        }
    }
}
