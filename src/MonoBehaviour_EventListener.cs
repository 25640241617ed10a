/*
 * Base component that hooks its own handler methods onto other objects' delegate fields. Every
 * hook also stores a matching unhook closure in onRemoveEvents, and RemoveListeners or OnDestroy
 * runs them all. The reflection overloads turn an event name into the emitter's public instance
 * field and this class's non-public instance method of the same name. The lambda overloads take
 * add and remove actions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace BeastBreaker
{
    public class MonoBehaviour_EventListener : MonoBehaviour
    {
        // Interface

        Action onRemoveEvents;
        bool eventsAdded = false;

        protected void AddListener(object emitter, params string[] eventNames)
        {
            Type emitterType = emitter.GetType();
            
            foreach (var eventName in eventNames)
            {
                // Example: "OnDamaged" becomes field "onDamaged", and the handler method must be
                // named "OnDamaged".
                var fieldName = char.ToLowerInvariant(eventName[0]) + eventName.Substring(1);
                var emitterField = emitterType.
                    GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
                // Only non-public instance methods match, so a public handler is not found.
                var responseMethod = GetType().GetMethod(eventName, 
                    BindingFlags.NonPublic | BindingFlags.Instance);
                

                // The field's current value may be null; Delegate.Combine then returns just the
                // new delegate.
                var delegateList = (Action)emitterField.GetValue(emitter);
                var newDelegate = (Action)System.Delegate.CreateDelegate(emitterField.FieldType, 
                    this, responseMethod);
                emitterField.SetValue(emitter, System.Delegate.Combine(delegateList, newDelegate));

                // The field is read again when removing, so subscribers added in between are kept.
                onRemoveEvents += delegate { emitterField.SetValue(emitter, System.Delegate.Remove((Action)emitterField.GetValue(emitter), newDelegate)); };
                eventsAdded = true;
            }
        }

        /// <summary>
        /// The same lookup, for fields of type Action&lt;T&gt;, such as Entity's onDamaged.
        /// </summary>
        protected void AddListener<T>(object emitter, params string[] eventNames)
        {
            Type emitterType = emitter.GetType();
            
            foreach (var eventName in eventNames)
            {
                var fieldName = char.ToLowerInvariant(eventName[0]) + eventName.Substring(1);
                var emitterField = emitterType.
                    GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
                var responseMethod = GetType().GetMethod(eventName, 
                    BindingFlags.NonPublic | BindingFlags.Instance);
                

                var delegateList = (Action<T>)emitterField.GetValue(emitter);
                var newDelegate = (Action<T>)System.Delegate.CreateDelegate(emitterField.FieldType, 
                    this, responseMethod);
                emitterField.SetValue(emitter, System.Delegate.Combine(delegateList, newDelegate));

                onRemoveEvents += delegate { emitterField.SetValue(emitter, System.Delegate.Remove((Action<T>)emitterField.GetValue(emitter), newDelegate)); };
                eventsAdded = true;
            }
        }

        /// <summary>
        /// The emitter's field is reached through its add and remove, e.g.
        /// AddListener(r => beast.onEndTurn += r, r => beast.onEndTurn -= r, OnEndTurn).
        /// </summary>
        protected void AddListener(Action<Action> addToEmitter, Action<Action> removeFromEmitter, Action response)
        {
            // The same response instance goes to remove, so delegate equality matches it.
            addToEmitter(response);
            onRemoveEvents += delegate { removeFromEmitter(response); };
            eventsAdded = true;
        }

        protected void AddListener<T>(Action<Action<T>> addToEmitter, Action<Action<T>> removeFromEmitter, Action<T> response)
        {
            addToEmitter(response);
            onRemoveEvents += delegate { removeFromEmitter(response); };
            eventsAdded = true;
        }

        protected void RemoveListeners()
        {
            // Unhooks run in the order they were added; clearing afterward makes a repeat call do
            // nothing.
            onRemoveEvents?.Invoke();
            onRemoveEvents = null;
            eventsAdded = false;
        }

        // Unity

        public virtual void OnDestroy()
        {
            // Subclasses overriding OnDestroy must call this to unhook.
            if (eventsAdded)
            {
                RemoveListeners();
            }
        }
    }
}
