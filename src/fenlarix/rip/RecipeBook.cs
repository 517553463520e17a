/*
 * Declares RecipeBook with an empty constructor and empty Initialise method.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public class RecipeBook
    {
        public RecipeBook()
        {

        }

        public void Initialise()
        {

        }
    }
}
