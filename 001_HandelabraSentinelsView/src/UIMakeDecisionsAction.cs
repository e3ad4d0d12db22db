/*
 * Adds no behaviour of its own; UIGameAction does all the work.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIMakeDecisionsAction : UIGameAction
    {
    }
}
