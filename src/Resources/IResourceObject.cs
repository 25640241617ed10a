/*
 * Self-typed interface whose two hooks receive the ResourceCollection<T> an object joins or
 * leaves.
 */
using UnityEngine;

namespace BeastBreaker.Resources
{
    public interface IResourceObject<T> where T : IResourceObject<T>
    {
        public void OnAddedToCollection(ResourceCollection<T> resource);
        public void OnRemovedFromCollection(ResourceCollection<T> resource);
    }
}
