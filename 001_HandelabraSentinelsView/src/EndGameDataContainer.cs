/*
 * Holds the game-over action and fade color across scene loads. Awake makes the newest instance
 * the static Instance and marks it to survive scene loading.
 */
using UnityEngine;

using GameController = Handelabra.Sentinels.Engine.Controller.GameController;
using GameOverAction = Handelabra.Sentinels.Engine.Controller.GameOverAction;
using Card = Handelabra.Sentinels.Engine.Model.Card;
using TurnPhase = Handelabra.Sentinels.Engine.Model.TurnPhase;
using SerializationHelper = Handelabra.Sentinels.Engine.Model.SerializationHelper;

namespace Handelabra.Sentinels.View
{
    public class EndGameDataContainer : MonoBehaviour
    {
        public static EndGameDataContainer Instance { get; private set; }
        
        /// <summary>
        /// Set from code at runtime; NonSerialized keeps it out of the inspector and serialized
        /// scene data.
        /// </summary>
        [System.NonSerialized]
        public GameOverAction GameOverAction;

        public Color FadeColor;
        
        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
    }
}
