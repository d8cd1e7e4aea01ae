/*
 * Loads the CardsConfig asset at address cards_config through Addressables on the first call, runs
 * its Init, and keeps it in the static Entities property.
 */
using Cards;
using Cysharp.Threading.Tasks;

namespace Cores
{
    public class GameConfig
    {
        public static CardsConfig Entities { get; private set; }

        public static async UniTask LoadCardConfigs()
        {
            if (Entities == null)
            {
                Entities = await UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<CardsConfig>("cards_config");
                Entities.Init();
                await UniTask.CompletedTask;
            }
        }
    }
}
