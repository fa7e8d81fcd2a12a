/*
 * Exercises small scene scripts by building throwaway scenes. Load registers a scene whose
 * contents come from the given action, loads it and steps one frame before the asserts read the
 * result. The GOAssembler test needs no scene: it chains builder calls on a prefab copy and checks
 * that the prefab itself is left untouched.
 */
using System;
using Egg.Characters;
using Egg.Helpers;
using SollaVik;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Egg.Tests
{
    /// <summary>Scripts a scene holds for its own sake: frame rate, editor-only objects, sorting, assembled objects.</summary>
    public class ComponentTests : EngineTest
    {
        static void Load(Action build)
        {
            Engine.RegisterScene("Scene", "Assets/Scenes/Scene.unity", build);
            SceneManager.LoadScene("Scene");
            Engine.Step();
        }

        [Fact]
        public void SetTargetFPSSetsTheFrameRate()
        {
            // fps is set inside the build action, before the frame is stepped, so the frame rate
            // read afterwards is the one the script applied.
            Load(() => new GameObject("Frame Rate").AddComponent<SetTargetFPS>().fps = 45);
            Assert.Equal(45, Application.targetFrameRate);
        }

        [Fact]
        public void EditorOnlyRemovesItsObject()
        {
            Load(() => new GameObject("Editor Marker").AddComponent<EditorOnly>());
            Assert.Null(GameObject.Find("Editor Marker"));
        }

        [Fact]
        public void ManualSortingLayerOrderSortsTheFirstRendererItFinds()
        {
            Load(() =>
            {
                var go = new GameObject("Sorted");
                // The MeshRenderer is added before the LineRenderer, yet the asserts expect the
                // LineRenderer sorted and the MeshRenderer left on Default, so "first" means first
                // found by the script, not first added.
                go.AddComponent<MeshRenderer>();
                go.AddComponent<LineRenderer>();
                var order = go.AddComponent<ManualSortingLayerOrder>();
                order.sortingLayer = "Foreground";
                order.sortingOrder = 7;
            });
            var sorted = GameObject.Find("Sorted");
            Assert.Equal("Foreground", sorted.GetComponent<LineRenderer>().sortingLayerName);
            Assert.Equal(7, sorted.GetComponent<LineRenderer>().sortingOrder);
            Assert.Equal("Default", sorted.GetComponent<MeshRenderer>().sortingLayerName);
        }

        [Fact]
        public void GOAssemblerAssemblesAnObjectFromAPrefab()
        {
            var prefab = Engine.Prefab(new GameObject("Ghost"));
            prefab.AddComponent<BoxCollider2D>().size = new Vector2(2, 3);
            var parent = new GameObject("Ghost Manager").transform;
            // The parent sits at x 10. The true argument makes (1, 2, 0) a local position, so the
            // world position comes out at 10 + 1 = 11, as asserted below.
            parent.position = new Vector3(10, 0, 0);

            GameObject ghost = GOAssembler.Instantiate(prefab).SetName("GhostTracker").SetParent(parent)
                .SetPosition(new Vector3(1, 2, 0), true).SetScale(new Vector3(-1, 1, 1))
                .AddComponent<SpriteRenderer>(r => r.sortingOrder = 3).RemoveComponent<BoxCollider2D>().gameObject;
            Engine.Step();

            Assert.Equal("GhostTracker", ghost.name);
            Assert.Same(parent, ghost.transform.parent);
            Assert.Equal(new Vector3(11, 2, 0), ghost.transform.position);
            Assert.Equal(-1, ghost.transform.localScale.x);
            Assert.Equal(3, ghost.GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Null(ghost.GetComponent<BoxCollider2D>());
            // The collider removed from the copy must still be on the prefab, which shows the
            // chain worked on a separate object.
            Assert.NotNull(prefab.GetComponent<BoxCollider2D>());
        }

        [Fact]
        public void SuperPrefabLoaderPutsItsPrefabInPlaceOfAPlaceholderTheKillListsNameAsWell()
        {
            Load(() =>
            {
                var enemy = new GameObject("Enemy").AddComponent<Enemy>();
                enemy.gameObject.AddComponent<Animator>();
                var placeholder = new GameObject("Graphics");
                placeholder.transform.SetParent(enemy.transform);
                // The placeholder is both the enemy's kill-list entry and the loader's
                // sceneObject. The test expects the loaded copy, now the enemy's first child, to
                // take its place in deactivateOnKillObjects too.
                enemy.deactivateOnKillObjects = new[] { placeholder.transform };
                enemy.gameObject.AddComponent<SuperPrefabLoader>().data.Add(new SuperPrefabLoader.SuperPrefabData { sceneObject = placeholder, prefab = Engine.Prefab(new GameObject("Graphics")) });
            });
            var loaded = GameObject.Find("Enemy").GetComponent<Enemy>();
            Assert.Same(loaded.transform.GetChild(0), loaded.deactivateOnKillObjects[0]);
        }
    }
}
