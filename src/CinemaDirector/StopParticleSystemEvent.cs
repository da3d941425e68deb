/*
 * Cutscene event that stops every ParticleSystem on the actor and its descendants; its Reverse
 * plays them again, so playing backwards over the event restores the effect.
 */
using UnityEngine;

namespace CinemaDirector
{

    [CutsceneItem("Particle System", "Stop", CutsceneItemGenre.ActorItem)]
    public class StopParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] particles = actor.GetComponents<ParticleSystem>();

                foreach (ParticleSystem particle in particles)
                {
                    // Default Stop arguments halt emission only, so particles already alive play
                    // out.
                    particle.Stop();
                }

                // This search includes the actor itself, so its own systems are stopped twice.
                particles = actor.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    particle.Stop();
                }
            }
        }

        public override void Reverse(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] particles = actor.GetComponents<ParticleSystem>();

                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }

                particles = actor.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }
            }
        }
    }
}
