/*
 * Cutscene event that starts every ParticleSystem on the actor and on its descendants; its Reverse
 * stops the same set, so playing backwards over the event undoes it.
 */
using UnityEngine;

namespace CinemaDirector
{

    [CutsceneItem("Particle System", "Play", CutsceneItemGenre.ActorItem)]
    public class PlayParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] particles = actor.GetComponents<ParticleSystem>();

                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }

                // This search includes the actor itself, so its own systems get Play a second
                // time.
                particles = actor.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }
            }
        }

        public override void Reverse(GameObject actor)
        {
            if(actor != null)
            {
                ParticleSystem[] particles = actor.GetComponents<ParticleSystem>();

                foreach (ParticleSystem particle in particles)
                {
                    // Stop with default arguments halts emission and lets particles already alive
                    // finish.
                    particle.Stop();
                }

                particles = actor.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    particle.Stop();
                }
            }
        }
    }
}
