using System.Collections.Generic;

namespace AssemblyCSharp
{
    //
    // Helper class for sorting actors in plan round
    //
    // We use this class because we need to have the "IComparer" mechanism to sort specific
    // ranges of a list.
    //
    public class ActionActorSorter : IComparer<Actor>
    {
        public static ActionActorSorter Instance = new ActionActorSorter();

        /// <summary>
        /// Orders by ActionPriority, then for two followers of the same player the one farther from
        /// that player first, then fewer action points remaining first, then lower Id. The Id step
        /// orders any two distinct actors, so sorting is repeatable.
        /// </summary>
        public int Compare( Actor subject, Actor target )
        {
            int subjectPriority = (int)subject.ActionPriority;
            int targetPriority = (int)target.ActionPriority;
            int compareResult = subjectPriority.CompareTo( targetPriority );
            if ( 0 == compareResult )
            {
                //the actors are both of the same original action priority.
                //there's still a chance we want to separate them by action priority.
                if ( subject.ActionPriority == Actor.Priority.Followers )
                {
                    Follower followerA = subject as Follower;
                    if ( null != followerA )
                    {
                        Follower followerB = target as Follower;
                        if ( followerB )
                        {
                            Player ownerA = followerA.GetOwnerPlayer();
                            Player ownerB = followerB.GetOwnerPlayer();
                            if ( ownerA == ownerB && null != ownerA )
                            {
                                //the follower farther from its owner acts first
                                int distA = subject.TileDistanceTo( ownerA );
                                int distB = target.TileDistanceTo( ownerB );
                                // Reversed on purpose: distances 5 and 2 give 2.CompareTo(5) = -1,
                                // so the follower at 5 sorts first.
                                compareResult = distB.CompareTo( distA );
                            }
                        }
                    }
                }

                //if both the action priorities are equal, we check action points
                //don't use IsLessThan or IsGreaterThan operators here. compare for equality (for the moment)
                if ( 0 == compareResult )
                {
                    compareResult = subject.ActionPointsRemaining.CompareTo( target.ActionPointsRemaining );
                    if ( 0 == compareResult )
                    {
                        //if the action points are also equal, we check ids
                        int idSource = (int)subject.Id;
                        int idTarget = (int)target.Id;
                        compareResult = idSource.CompareTo( idTarget );
                    }
                }
            }

            return compareResult;
        }
    }
}
