/*
 * Narrows enemy picking in two ways. Agent prefabs not available for population are rejected
 * before the base selector's own check. Once an agent is picked, every remaining choice of the
 * same family is removed from the same picker, so later picks from it cannot be that agent's
 * relatives.
 */
using System;
using AssemblyCSharp;
using UnityEngine;

public class EnemySelector : HistoricalSelector<Actor> {

    protected override bool isPrefabAvailable(Actor prefab) {
        if( prefab != null ) {
            Agent agent = prefab as Agent;
            if( agent != null )
                if( agent.IsAvailableForPopulation() == false )
                    return false;
        }

        return base.isPrefabAvailable(prefab);
    }

    protected override void onPicked(Actor prefab, DateTime pickTime, Picker<Actor> picker) {
        base.onPicked(prefab, pickTime, picker);

        // Don't allow multiple members of the same family to be easily picked
        Agent prefabAgent = prefab as Agent;
        if( prefabAgent != null )
            if( prefabAgent.Family != null )
                for( int i = picker.NumChoices - 1; i >= 0; i-- ) {
                    Agent choice = picker[i] as Agent;
                    if( choice != null )
                        if( choice.Family == prefabAgent.Family )
                            picker.RemoveAt(i);
                }
    }
}
