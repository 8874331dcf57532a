/*
 * The unnamed tt creates a fresh TeaTime on every call. The named one lazily builds a
 * per-component registry, so the same component and name always return the same TeaTime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace matnesis.TeaTime {
    public static class TeaTimeExtensions {
        private static Dictionary<MonoBehaviour, Dictionary<string, TeaTime>> ttRegister;

        public static TeaTime tt(this MonoBehaviour instance) {
            return new TeaTime(instance);
        }

        public static TeaTime tt(this MonoBehaviour instance, string queueName) {
            if (ttRegister == null) {
                ttRegister = new Dictionary<MonoBehaviour, Dictionary<string, TeaTime>>();
            }
            if (!ttRegister.ContainsKey(instance)) {
                ttRegister[instance] = new Dictionary<string, TeaTime>();
            }
            if (!ttRegister[instance].ContainsKey(queueName)) {
                ttRegister[instance][queueName] = new TeaTime(instance);
            }
            // Nothing in this class removes entries, so a name keeps its queue for as long as the
            // static dictionary lives.
            return ttRegister[instance][queueName];
        }
    }
}
