using UnityEngine;
using Core;
using World.Interfaces;
using Core.ConstantTypes.Triggers;
using World.Enums;

public interface ITriggeredEventExecutor
{
    /// <summary>
    /// Runs a named command for the trigger group that raised it.
    /// </summary>
    void Execute(string command, ITriggerGroup triggerGroup);
}
