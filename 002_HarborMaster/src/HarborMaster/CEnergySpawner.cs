/*
 * Grants the player energy in fixed intervals, both for time spent offline and while running, and
 * keeps the main GUI energy bar in step. lastRegenInterval marks the start of the current
 * interval. CalculateOfflineProgress catches up from a saved timestamp and expects EnergyMax to be
 * computed already. Update then runs each tick, awarding whole elapsed intervals and redrawing the
 * bar.
 */
using Dralavia.Xml;
using HarborMaster.KPI;
using UnityEngine;

namespace HarborMaster
{
    /// <summary>
    /// Component that periodically updates the user manager with more energy.
    /// </summary>
    public class CEnergySpawner
    {
        /// <summary>
        /// If false, no energy will be spawned.
        /// </summary>
        public bool enabled = true;

        /// <summary>
        /// The constructor replaces this default with the static data value "EnergyRegeneration".
        /// </summary>
        private int intervalSeconds = 30;
        /// <summary>
        /// The time at which the interval was last updated.
        /// </summary>
        private SRDateTime lastRegenInterval = SRDateTime.Now();

        /// <summary>
        /// Time of the last Update that got past the full-energy check; the bar is redrawn only
        /// once at least a second has passed since then.
        /// </summary>
        private SRDateTime lastCheckOldTime = SRDateTime.Invalid;

        public CEnergySpawner()
        {
            this.intervalSeconds = CRStaticDataManager.Instance.GetInt("EnergyRegeneration");

        }

        public void CalculateOfflineProgress(int _lastUpdateTime)
        {
            CDralaviaDebug.Assert(CPlayerManager.Instance.EnergyMax > 0, "EnergySpawner: EnergyMax not yet calculated!");

            SRDateTime now = SRDateTime.Now();
            lastRegenInterval = now;

            // Any negative timestamp means none was saved, so counting starts from now and nothing
            // is granted.
            if (_lastUpdateTime > -1)
            {
                lastRegenInterval = new SRDateTime(_lastUpdateTime);
            }

            // A saved time later than now is clamped to now, so no energy is granted.
            if (lastRegenInterval.Seconds > now.Seconds)
            {
                CDralaviaDebug.LogWarning("EnergySpawner: lastSpawnTime was in the future. Fixing it.");
                lastRegenInterval = now;
            }

            CDralaviaDebug.Log("EnergySpawner: lastSpawnTime=" + lastRegenInterval.Seconds + " now=" + now.Seconds + " diff=" + (now.Seconds - lastRegenInterval.Seconds));
            CDralaviaDebug.Log("EnergySpawner: Energy: " + CPlayerManager.Instance.Energy + " EnergyMax: " + CPlayerManager.Instance.EnergyMax);

            // Since energy can only be received in intervals we need to check how many times the energy interval happened
            int energyReceived = 0;
            // Example: with an interval of 30, 95 seconds offline and Energy 5 of 10, three steps
            // grant 3 energy. They move lastRegenInterval forward 90 seconds, leaving 5 seconds
            // toward the next point.
            while (lastRegenInterval.Seconds < now.Seconds)
            {
                // Once energy would reach the cap, the interval restarts at now, so no elapsed
                // time carries past the cap.
                if ((CPlayerManager.Instance.Energy + energyReceived) >= CPlayerManager.Instance.EnergyMax)
                {
                    // Did reach the max energy, no need to check further
                    lastRegenInterval = now;
                    break;
                }

                if ((lastRegenInterval.Seconds + this.intervalSeconds) > now.Seconds)
                {
                    // We didn't even reach the next interval, stop here
                    break;
                }

                lastRegenInterval.Seconds += this.intervalSeconds;
                ++energyReceived;
            }

            if (energyReceived > 0)
            {
                CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, energyReceived, true,new CResourceKPI(EKPIReason.REASON_RESPAWN));
            }

            int restTime = this.intervalSeconds - (now.Seconds - lastRegenInterval.Seconds);
            CDralaviaDebug.Log("Energy regenerated while offline: " + energyReceived + " Next energy in: " + restTime);

            ResetUI();
        }

        public void ResetInterval()
        {
            lastRegenInterval = SRDateTime.Now();
            ResetUI();
        }

        /// <summary>
        /// Shows a full bar at or above the cap, otherwise Energy divided by EnergyMax; nothing
        /// happens without a main GUI.
        /// </summary>
        public void ResetUI()
        {
            if (CMainGUI.currentInstance != null)
            {
                if (CPlayerManager.Instance.Energy >= CPlayerManager.Instance.EnergyMax)
                {
                    CMainGUI.currentInstance.ResetEnergyBarPercentage();
                }
                else
                {
                    float percentage = (float)CPlayerManager.Instance.Energy / (float)CPlayerManager.Instance.EnergyMax;
                    CMainGUI.currentInstance.SetEnergyBarPercentage(percentage);
                }
            }
        }

        public void Update()
        {
            if (enabled == false)
            {
                return;
            }

            // lastRegenInterval is left unchanged here, so once energy drops below the cap, the
            // time since the last grant counts at once.
            if (CPlayerManager.Instance.Energy >= CPlayerManager.Instance.EnergyMax)
            {
                if (CMainGUI.currentInstance != null)
                {
                    CMainGUI.currentInstance.ResetEnergyBarPercentage();
                }
                return;
            }

            SRDateTime now = SRDateTime.Now();

            SRTimeSpan diff = now - lastRegenInterval;

            if (CMainGUI.currentInstance != null)
            {
                SRTimeSpan diffTick = now - lastCheckOldTime;
                if (diffTick.SecondsTotal > 0)
                {
                    // Fraction of the interval elapsed, divided by intervalSeconds minus one and
                    // clamped to 0..1; with 30 seconds, 29 elapsed already reads as 1.
                    float percentageTick = diff.SecondsTotal / (this.intervalSeconds - 1f);
                    percentageTick = Mathf.Clamp(percentageTick, 0.0f, 1.0f);

                    float percentage = (float)CPlayerManager.Instance.Energy / (float)CPlayerManager.Instance.EnergyMax;
                    CMainGUI.currentInstance.SetEnergyBarPercentage(percentage);
                                      
                    // Time left is the unelapsed share of the interval; for example, 0.5 of 30
                    // gives 15 seconds.
                    SRTimeSpan usedTime = new SRTimeSpan((int)((1.0f - percentageTick) * this.intervalSeconds));
                    SRTimeSpan regenTime = new SRTimeSpan(this.intervalSeconds);
                    CMainGUI.currentInstance.SetEnergyBarTimeLeft(usedTime, regenTime);
                }
            }
           
            if (diff.SecondsTotal >= this.intervalSeconds)
            {
                // Counts whole intervals only; for example, 65 seconds with 30 gives 2, and the 5
                // left over are dropped because lastRegenInterval restarts at now.
                int energyReceived = diff.SecondsTotal / this.intervalSeconds;
                CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, energyReceived, true, new CResourceKPI(EKPIReason.REASON_RESPAWN));
                this.lastRegenInterval = SRDateTime.Now();
                ResetUI();
            }
            lastCheckOldTime = now;
        }
    }
}
