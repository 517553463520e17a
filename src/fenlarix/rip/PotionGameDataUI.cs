/*
 * Copies preformatted strings into six Text labels of the game's status display. Each setter skips
 * its label when it is not assigned, so a layout can leave any of them out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class PotionGameDataUI : MonoBehaviour
    {
        public Text time;
        public Text reputation;
        public Text profit;
        public Text customer;
        public Text wealth;
        public Text influence;

        /// <summary>
        /// Callers format every value; these methods only copy the text they are given.
        /// </summary>
        public void SetTime(string inTime)
        {
            if (time != null)
            {
                time.text = inTime;
            }
        }

        /// <summary>
        /// The score string is written to the profit label; the class has no separate score label.
        /// </summary>
        public void SetScore(string inScore)
        {
            if (profit != null)
            {
                profit.text = inScore;
            }
        }

        public void SetReputation(string inRep)
        {
            if (reputation != null)
            {
                reputation.text = inRep;
            }
        }

        public void SetCustomer(string inName)
        {
            if (customer != null)
            {
                customer.text = inName;
            }
        }

        public void SetWealth(string inWealth)
        {
            if (wealth != null)
            {
                wealth.text = inWealth;
            }
        }

        public void SetInfluence(string inInf)
        {
            if (influence != null)
            {
                influence.text = inInf;
            }
        }

    }
}
