/*
 * Declares CrucibleUI, a FlaskUI subclass with only an empty constructor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class CrucibleUI : FlaskUI
    {
        public CrucibleUI()
        {

        }
    }
}
