/*
 * Swaps scene objects for fresh prefab instances, both in Awake and from an always-available
 * button. Each new instance takes the old object's parent, local transform and sibling index, or
 * sits under this object at the origin when sceneObject is empty. Any Character on this object is
 * told to repoint references from the old transform to the new one, then the old object is
 * destroyed and the new one stored. Start then initialises the Character once the swaps are done.
 */
using Egg.CharacterController;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SuperPrefabLoader : ExposedBehaviour
{
    [System.Serializable]
    public class SuperPrefabData
    {
        public GameObject sceneObject;
        public GameObject prefab;
    }

    [Expanded(false)]
    public List<SuperPrefabData> data;

    void Awake()
    {
        UpdateSceneObjects();
    }

    [Button(ButtonAttribute.Mode.Allways)]
    void UpdateSceneObjects()
    {
        if (data == null) return;
        var len = data.Count;
        GameObject newOb, sceneObj;
        SuperPrefabData sp;
        Character characterController = GetComponent<Character>();
        for (int i = len - 1; i >= 0; i--)
        {
            sp = data[i];
            sceneObj = sp.sceneObject;

            newOb = Instantiate(sp.prefab);
            // Outside play mode, the copy keeps the scene object's name instead of the
            // instantiated clone name.
            if (!Application.isPlaying && sceneObj != null)
                newOb.name = sceneObj.name;

            newOb.transform.SetParent(sceneObj == null ? transform : sceneObj.transform.parent);
            newOb.transform.localPosition = sceneObj == null ? Vector3.zero : sceneObj.transform.localPosition;
            newOb.transform.localRotation = sceneObj == null ? Quaternion.identity : sceneObj.transform.localRotation;
            newOb.transform.localScale = sceneObj == null ? Vector3.one : sceneObj.transform.localScale;
            if (sceneObj != null)
            {
                // Taking the old index pushes the old object down one place, so after it is
                // destroyed the new one sits exactly where it was.
                newOb.transform.SetSiblingIndex(sceneObj.transform.GetSiblingIndex());
            }

            if (characterController != null && sceneObj != null)
            {
                // This must run before DestroyImmediate, while the old transform still exists.
                characterController.UpdateReferenceObjects(newOb.transform, sceneObj.transform);
            }

            DestroyImmediate(sceneObj);
            // Storing the new instance means the next run replaces this one.
            sp.sceneObject = newOb;
        }
    }

    void Start()
    {
        Character characterController = GetComponent<Character>();
        if (characterController != null)
        {
            characterController.Initialise();
        }
    }
}
