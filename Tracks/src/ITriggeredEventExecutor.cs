/*
 * Contract for running a named command string against a given trigger group.
 */
using UnityEngine;
using Core;
using World.Interfaces;

public interface ITriggeredEventExecutor
{
    void Execute(string command, ITriggerGroup triggerGroup);
}
