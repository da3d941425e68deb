/*
 * Switches which particle systems of a container box are active according to its remaining hp,
 * with a separate set for the spoon case.
 */
using UnityEngine;

public class ContainerBoxParticlesGroup : MonoBehaviour
{
	[SerializeField]ParticleSystem[] all;

    [SerializeField]ParticleSystem[] hp5;
    [SerializeField]ParticleSystem[] hp43;  //hp = 4 and hp = 3
    [SerializeField]ParticleSystem[] hp2;
    [SerializeField]ParticleSystem[] hp1;

    //use spoon
    [SerializeField]ParticleSystem[] hp5_0;
    [SerializeField]ParticleSystem[] hp432_0;
    [SerializeField]ParticleSystem[] hp2_0;


	public void UpdateParticlesDownHp(int hp)
	{
        ParticleSystem[] particles = null;

		// Hp 4 and 3 share one set; any value outside 1 to 5 leaves particles null, and the
		// current particles stay as they are.
		switch (hp)
		{
		case 5:
            particles = hp5;
			break;

        case 4:
            particles = hp43;
            break;

        case 3:
            particles = hp43;
            break;
        
        case 2:
            particles = hp2;
            break;
        
        case 1:
            particles = hp1;
            break;
		}

        UpdateParticles(particles);
	}

    public void UpdateParticlesUseSpoon(int hpUseSpoon)
    {
        ParticleSystem[] particles = null;

        // Only 5, 4, 3 and 2 map to a set; 1 or any other value leaves the display unchanged.
        switch (hpUseSpoon)
        {
            case 5:
                particles = hp5_0;
                break;

            case 3:
            case 4:
                particles = hp432_0;
                break;

            case 2:
                particles = hp2_0;
                break;
        }
        UpdateParticles(particles);
    }

    void UpdateParticles(ParticleSystem[] particles)
    {
        if (particles != null)
        {
			// Turns off every system in all first, then turns on just the chosen array.
			foreach (var p in all)
			{
                if (p != null && p.gameObject != null) 
                {
					p.gameObject.SetActive(false);
                }
			}
			foreach (var p in particles)
			{
				if (p != null && p.gameObject != null)
				{
					p.gameObject.SetActive(true);
				}
			}
		}
    }
}
