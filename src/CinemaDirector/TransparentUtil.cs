/*
 * Helpers shared by the fade actions: GetReverts snapshots what a fade will change, SetTransparent
 * writes one alpha through a whole hierarchy, and GetMaterial picks the material whose colour
 * carries that alpha for non-Spine objects. Spine objects use skeleton alpha instead of a material
 * colour. GetMaterial returns null outside play mode, so there only Spine alpha is touched and no
 * revert data is produced.
 */
using System.Collections.Generic;
using UnityEngine;
using CinemaDirector.Helpers;
using Spine.Unity;

namespace CinemaDirector
{
    public static class TransparentUtil
    {
        /// <summary>
        /// Builds two entries per usable actor: its alpha, as Spine skeleton A or as the material
        /// colour, and its activeSelf flag. For three actors where one is null and one has no
        /// material, the array holds two entries.
        /// </summary>
        public static RevertInfo[] GetReverts(MonoBehaviour behaviour, List<Transform> actors)
        {
            var results = new List<RevertInfo>();
            for (int i = 0; i < actors.Count; i++)
            {
                Transform actor = actors[i];
                if (actor == null)
                {
                    // A null actor, or one without a material, is skipped and gets no revert info;
                    // the scan goes on with later actors.
                    continue;
                }

                Material renderer = GetMaterial(actor.gameObject);
                if (renderer == null)
                {
                    continue;
                }

                var spineAnim = actor.GetComponent<SkeletonAnimation>();
                if (spineAnim != null)
                {
                    // The member is named by string and paired with the value captured now.
                    results.Add(new RevertInfo(behaviour, spineAnim.Skeleton, "A", spineAnim.skeleton.A));
                }
                else
                {
                    results.Add(new RevertInfo(behaviour, renderer, "SetColor", renderer.color));
                }
                results.Add(new RevertInfo(behaviour, actor.gameObject, "SetActive", actor.gameObject.activeSelf));
            }

            return results.ToArray();
        }

        /// <summary>
        /// The value is written unclamped; callers pass 0 for invisible up to 1 for opaque.
        /// </summary>
        public static void SetTransparent(this GameObject actor, float transparent)
        {
            SkeletonAnimation spineAnim = actor.GetComponent<SkeletonAnimation>();
            if (spineAnim != null)
            {
                spineAnim.Skeleton.A = transparent;
            }
            else
            {
                Material renderer = GetMaterial(actor);
                if (renderer != null)
                {
                    Color color = renderer.color;
                    color.a = transparent;
                    renderer.color = color;
                }
            }

            // Recurses depth-first into every child, active or not, so the whole hierarchy ends up
            // with one alpha.
            int count = actor.transform.childCount;
            for (int i = 0; i < count; ++i)
            {
                GameObject child = actor.transform.GetChild(i).gameObject;
                SetTransparent(child, transparent);
            }
        }

        /// <summary>
        /// Checks MeshRenderer, then SkinnedMeshRenderer, then SpriteRenderer; the first renderer
        /// found decides, so one with no material returns null after logging instead of falling
        /// through. Reading .material gives each renderer its own instance, so colour changes stay
        /// local to that object.
        /// </summary>
        public static Material GetMaterial(GameObject actor)
        {
            if (!Application.isPlaying)
            {
                return null;
            }

            MeshRenderer meshRenderer = actor.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                if (meshRenderer.material != null)
                {
                    return meshRenderer.material;
                }
                else
                {
                    MTDebug.LogError("The MeshRenderer component of " + actor.name + " does not has material.");
                    return null;
                }
            }

            SkinnedMeshRenderer skinRenderer = actor.GetComponent<SkinnedMeshRenderer>();
            if (skinRenderer != null)
            {
                if (skinRenderer.material != null)
                {
                    return skinRenderer.material;
                }
                else
                {
                    MTDebug.LogError("The SkinnedMeshRenderer component of " + actor.name + " does not has material.");
                    return null;
                }
            }

            SpriteRenderer spriteRenderer = actor.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                if (spriteRenderer.material != null)
                {
                    return spriteRenderer.material;
                }
                else
                {
                    MTDebug.LogError("The SpriteRenderer component of " + actor.name + " does not has material.");
                    return null;
                }
            }

            return null;
        }
    }
}
