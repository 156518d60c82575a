using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

namespace Template.Helpers
{
    public class PlayerGUI : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            // use or not the particle effects
            public bool debugOn;
            /// <summary>
            /// Turns on particle spawning whenever a panel value changes.
            /// </summary>
            public bool useParticles;
            public List<ParticleSet> particleSets = new List<ParticleSet>();

            public ParticleSet ReturnParticleSet(string description)
            {
                // Returns the first set with a matching description, or null.
                return particleSets.FirstOrDefault(set => set.description == description);
            }

            public ParticleSet ReturnParticleSet(RewardType rewardType)
            {
                return particleSets.FirstOrDefault(set => set.rewardType == rewardType);
            }
        }

        [Serializable]
        public class ScoreSet
        {
            public string description;
            public Image panel;
            public Image icon;
            public TextMeshProUGUI textMesh;
            public RewardType rewardType;
        }

        [Serializable]
        public class ParticleSet
        {
            public string description;
            public GameObject particlePrefab;
            public RewardType rewardType;
            public bool enable;
        }

        // panel references
        public List<ScoreSet> scoreSets = new List<ScoreSet>();

        public Image backPanel;

        public Settings settings = new Settings();

        // starting lives can updated without notice, and always updated when clean scores
        private int startingLives = 2;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        // enable or disable this panel
        public void Activate(bool enable)
        {
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// Every time the panel is shown, its values are cleared to zero and the starting lives.
        /// </summary>
        private void OnEnable()
        {
            ClearScores();
        }

        // update the starting lives for the reset button or when panel is activated
        public void Init(int startingLives)
        {
            this.startingLives = startingLives;
        }

        // clear all the panels' values
        public void ClearScores()
        {
            // Particles are switched off during the reset so clearing plays no effects, then the
            // previous flag is restored.
            var useParticles = settings.useParticles;

            settings.useParticles = false;

            UpdateScoresValues(0, 0, 0);
            // Lives run after the zeroed scores, so lives show startingLives rather than 0.
            UpdateScoreSetValue(RewardType.life, startingLives);

            settings.useParticles = useParticles;
        }

        // simplified method to directly update all the panels with the correspondent values
        public void UpdateScoresValues(int score, int coins, int gems)
        {
            UpdateScoreSetValue(RewardType.score, score);
            UpdateScoreSetValue(RewardType.coins, coins);
            UpdateScoreSetValue(RewardType.gems, gems);
        }

        // update all the panels with the correspondent value on a reward set
        public void UpdateRewardSet(RewardSet rewardSet)
        {
            UpdateScoreSetValue(RewardType.score, rewardSet.score);
            UpdateScoreSetValue(RewardType.coins, rewardSet.coins);
            UpdateScoreSetValue(RewardType.gems, rewardSet.gems);
        }

        // updates the lives panel value and pop effect if marked to use
        public void UpdateLivesTxt(int value)
        {
            // UpdateScoreSetValue spawns the life particle on the lives panel; here it is spawned
            // only when there is no such panel.
            UpdateScoreSetValue(RewardType.life, value);

            if (settings.useParticles && ReturnScoreSet(RewardType.life) == null)
            {
                var particleSet = settings.ReturnParticleSet(RewardType.life);

                if (particleSet != null && particleSet.enable)
                {
                    SpawnParticleEffect(RewardType.life);
                }
            }
        }

        // updates the panel that matches the collectible type
        public void UpdateCollectible(CollectibleType collectibleType, int value)
        {
            // Collectibles other than Gem and Coin map to none, which updates a panel only if one
            // is set up with type none.
            RewardType rewardType;

            switch (collectibleType)
            {
                case CollectibleType.Gem:
                    rewardType = RewardType.gems;
                    break;
                case CollectibleType.Coin:
                    rewardType = RewardType.coins;
                    break;
                default:
                    rewardType = RewardType.none;
                    break;
            }

            UpdateScoreSetValue(rewardType, value);
        }

        // updates a scoreset for a reward type
        public void UpdateScoreSetValue(RewardType rewardType, int value)
        {
            var set = ReturnScoreSet(rewardType);

            if (set != null)
            {
                // Assumes each matched set has a textMesh assigned.
                set.textMesh.text = value.ToString();

                if (settings.useParticles)
                {
                    var particleSet = settings.ReturnParticleSet(rewardType);

                    if (particleSet != null && particleSet.enable)
                    {
                        // Unlike the lookups by type or description, this overload does not check
                        // the particle set for null.
                        SpawnParticleEffect(set, particleSet);
                    }
                }
            }
        }

        // spawn particle effect on the scoreset icon given the particle set ID
        public void SpawnParticleEffect(RewardType rewardType)
        {
            var particleSet = settings.ReturnParticleSet(rewardType);

            if (particleSet != null)
            {
                var parentTransform = RewardSetToTransform(rewardType);
                // With no matching score set the parent is null, so the particle spawns at the
                // scene root.
                var particle = Instantiate(particleSet.particlePrefab, parentTransform);
                // Resets scale so the parent icon's scale decides the particle's size.
                particle.transform.localScale = Vector3.one;
            }
            else
            {
                Debug.LogWarning("ParticleSet: " + rewardType + " missing");
            }
        }

        // spawn particle effect on the scoreset icon given the particle set object
        public void SpawnParticleEffect(ScoreSet scoreSet, ParticleSet particleSet)
        {
            var parentTransform = RewardSetToTransform(scoreSet.rewardType);
            var particle = Instantiate(particleSet.particlePrefab, parentTransform);
            particle.transform.localScale = Vector3.one;
        }

        // spawn particle effect on the scoreset icon given the particle set ID
        public void SpawnParticleEffect(string description)
        {
            var particleSet = settings.ReturnParticleSet(description);

            if (particleSet != null)
            {
                var parentTransform = RewardSetToTransform(description);
                var particle = Instantiate(particleSet.particlePrefab, parentTransform);
                particle.transform.localScale = Vector3.one;
            }
            else
            {
                Debug.LogWarning("ParticleSet: " + description + " missing");
            }
        }

        // update the background panel
        public void UpdateBackPanel(Sprite sprite)
        {
            Tools.UpdateSprite(backPanel, sprite);
        }

        // get the icon transfrom given a reward type
        private Transform RewardSetToTransform(RewardType rewardType)
        {
            // Matches the first score set with this type, so duplicate types update only the first
            // panel.
            var scoreSet = ReturnScoreSet(rewardType);

            if (scoreSet == null)
            {
                return null;
            }

            return scoreSet.icon.transform;
        }

        // returns the icon transform of a scoreset, given the description
        private Transform RewardSetToTransform(string description)
        {
            var scoreSet = ReturnScoreSet(description);

            if (scoreSet == null)
            {
                return null;
            }

            return scoreSet.icon.transform;
        }

        // returns a scoreset given a description
        public ScoreSet ReturnScoreSet(string description)
        {
            return scoreSets.FirstOrDefault(item => item.description == description);
        }

        // returns a scoreset given a reward type
        public ScoreSet ReturnScoreSet(RewardType rewardType)
        {
            return scoreSets.FirstOrDefault(item => item.rewardType == rewardType);
        }
    }
}
