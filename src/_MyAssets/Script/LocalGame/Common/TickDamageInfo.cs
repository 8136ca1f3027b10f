/*
 * Data for damage dealt in ticks over a Duration, between MinDamage and MaxDamage, with its own
 * elapsed-time counters.
 */
using UnityEngine;

namespace Common
{
    public struct TickDamageInfo
    {
        public GameObject Owner;
        public HealthType DamageType;
        public float Duration;
        public float Tick;
        public int MinDamage;
        public int MaxDamage;
        public float TimeElapsed;
        public float TickTimeElapsed;
    }
}
