/*
 * Carries a run's outcome (completion condition, coins, correct and wrong counts, and durations)
 * between objects through SendValues and RetrieveValues.
 */
using Template.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    [Serializable]
    public class Results
    {
        public CompleteCondition completeCondition;
        public int coins;
        public int correct;
        public int wrong;

        public List<int> durations = new List<int>();

        [Inject]
        void Construct()
        { }

        public void SendValues(Results results)
        {
            this.completeCondition = results.completeCondition;
            this.coins = results.coins;
            this.correct = results.correct;
            this.wrong = results.wrong;
            // ToList gives this instance its own list, so later changes to the source's durations
            // do not appear here.
            this.durations = results.durations.ToList();
        }

        public Results RetrieveValues()
        {
            // Returns this same instance, so callers that change it change the stored values.
            return this;
        }
    }
}
