/*
 * Keeps service objects in a dictionary keyed by whatever object the caller registers and looks
 * them up by typeof(T). A service is therefore only found when it was registered with its type as
 * the key.
 */
using Dinghy.Interfaces;
using System;
using System.Collections.Generic;

namespace Dinghy.Helpers {
    public class ServiceLocator: IServiceLocator {
        private IDictionary<object, object> services;

        internal ServiceLocator() {
            services = new Dictionary<object, object>();
        }

        public T Get<T>() {
            try {
                return (T)services[typeof(T)];
            } catch (KeyNotFoundException) {
                throw new Exception("The requested service is not registered");
            }
        }

        public void RegisterService(Object type, Object service) {
            // Dictionary.Add throws on a key that is already registered.
            services.Add(type, service);
        }

        public bool IsServiceRegistered<T>() {
            try {
                // Unlike Get, a key that is found but holds a null service counts as not
                // registered.
                var service = (T)services[typeof(T)];

                return service != null;
            } catch (KeyNotFoundException) {
                return false;
            }
        }
    }
}
