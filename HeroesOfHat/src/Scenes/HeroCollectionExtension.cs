using System.Collections.Generic;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Users;

namespace HeroesOfHat.Scenes
{
    /// <summary>
    /// Extension class of List of Hero. Contains functions used to manipulate a List of Hero.
    /// </summary>
    public static class HeroCollectionExtension
    {
        /// <summary>
        /// Determines if the List of Hero contains a Hero whom owns the specified player.
        /// </summary>
        /// <param name="heroList">The List of Hero.</param>
        /// <param name="player">The player to compared against.</param>
        /// <returns>Returns a reference to the Hero in the List whom owns the specified player. 
        /// Returns null if no Hero owns the player.</returns>
        public static Hero HasHero(this List<Hero> heroList, Player player)
        {
            // Heroes are matched by player index, not by reference. The first match wins, and an
            // empty list gives null.
            foreach (var hero in heroList)
            {
                if (hero.OwningPlayer.playerIntIndex == player.playerIntIndex)
                    return hero;
            }
            return null;
        }
    }
}
