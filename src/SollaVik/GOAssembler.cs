/*
 * Wraps one GameObject in fluent setters that each change it and return the same assembler, so
 * calls can be chained. Create starts from a new empty object, Modify edits an existing one, and
 * Instantiate clones a prefab first. The mesh, material and box collider setters reuse a component
 * that is already present and add one only when it is missing, so repeating them does not stack
 * duplicates. The wrapped object is reached through gameObject or transform, and Dispose destroys
 * it and clears the reference.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace SollaVik
{
    public class GOAssembler
    {
        /// <summary>
        /// The object every call acts on. It is null after Dispose, so any later call throws a
        /// NullReferenceException.
        /// </summary>
        private GameObject current;

        public GOAssembler()
        {
            current = new GameObject();
        }

        public GOAssembler(GameObject go)
        {
            current = go;
        }

        public static GOAssembler Create()
        {
            return new GOAssembler();
        }

        public static GOAssembler Modify(GameObject go)
        {
            return new GOAssembler(go);
        }

        public static GOAssembler Instantiate(GameObject prefab)
        {
            var newGO = UnityEngine.Object.Instantiate(prefab);
            return new GOAssembler(newGO);
        }

        public GOAssembler SetName(string name)
        {
            current.name = name;
            return this;
        }

        public GOAssembler SetLayer(string name)
        {
            // NameToLayer returns -1 for a layer name that is not defined, and that -1 is passed
            // straight to the layer setter.
            current.layer = LayerMask.NameToLayer(name);
            return this;
        }

        public GOAssembler SetParent(Transform parent)
        {
            // The one-argument SetParent keeps the world position, so the local position changes
            // to fit under the new parent.
            current.transform.SetParent(parent);
            return this;
        }

        public GOAssembler SetActive(bool active)
        {
            current.SetActive(active);
            return this;
        }

        public GOAssembler SetMesh(Mesh mesh)
        {
            GetAddComponent<MeshFilter>().sharedMesh = mesh;
            return this;
        }

        public GOAssembler SetMaterial(Material mat, bool receiveShadows = true, ShadowCastingMode castShadow = ShadowCastingMode.On)
        {
            var meshRenderer = GetAddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = mat;
            meshRenderer.receiveShadows = receiveShadows;
            meshRenderer.shadowCastingMode = castShadow;
            return this;
        }

        public GOAssembler SetScale(Vector3 scale)
        {
            current.transform.localScale = scale;
            return this;
        }

        public GOAssembler SetPosition(Vector3 position, bool local = false)
        {
            if (local)
                current.transform.localPosition = position;
            else
                current.transform.position = position;

            return this;
        }

        public GOAssembler SetRotation(Quaternion rot, bool local = false)
        {
            if (local)
                current.transform.localRotation = rot;
            else
                current.transform.rotation = rot;

            return this;
        }

        public GOAssembler SetRotation(float x, float y, float z, bool local = false)
        {
            // The three angles are in degrees, as Quaternion.Euler expects.
            return SetRotation(Quaternion.Euler(x, y, z), local);
        }

        public GOAssembler AddComponent<T>(Action<T> callback = null) where T : Component
        {
            var comp = current.AddComponent<T>();
            if (callback != null)
                callback.Invoke(comp);
            return this;
        }

        public GOAssembler GetComponent<T>(Action<T> callback = null) where T : Component
        {
            // If the object has no component of type T, the callback receives null.
            var comp = current.GetComponent<T>();
            if (callback != null)
                callback.Invoke(comp);
            return this;
        }

        public GOAssembler RemoveComponent<T>(Action<T> callback = null) where T : Component
        {
            var comp = current.GetComponent<T>();
            if (callback != null)
                callback.Invoke(comp);
            // Destroy takes effect at the end of the frame, so the component can still be found
            // later in the same frame.
            UnityEngine.Component.Destroy(comp);
            return this;
        }

        public GameObject Duplicate()
        {
            // Returns the clone itself, not an assembler. Wrap it with Modify to keep chaining.
            // The clone is created without a parent.
            return UnityEngine.Object.Instantiate(current);
        }

        public GOAssembler SetBoxCollider(Vector3 size, Vector3 center = default(Vector3))
        {
            var collider = GetAddComponent<BoxCollider>();
            collider.size = size;
            collider.center = center;
            return this;
        }

        public GOAssembler HideInHierarchy(bool hide = true)
        {
            // Replaces all hide flags instead of adding to them, so passing false also clears any
            // other flags that were set.
            current.hideFlags = hide ? HideFlags.HideInHierarchy : HideFlags.None;
            return this;
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(current);
            current = null;
        }

        private T GetAddComponent<T>() where T : Component
        {
            var comp = current.GetComponent<T>();
            if (comp == null)
                comp = current.AddComponent<T>();
            return comp;
        }

        public GameObject gameObject => current;
        public Transform transform => current.transform;
    }
}
