using UnityEngine;

namespace Mivevik.Tools.SpawnSystem
{
	/// <summary>
    /// Simple couroutine to auto-return a particle effect to spawn pool once it's finished.
    /// </summary>
	public class MivevikSpawnPoolReturnParticle : MonoBehaviour 
	{
		ParticleSystem myParts;

		// whether this object failed to find a pool for it's return
		bool returnFailed = false;


		// Use this for initialization
		void Start () 
		{
			myParts = GetComponent<ParticleSystem>();
		}

		// Update is called once per frame
		void Update () 
		{
			#if UNITY_EDITOR
				if(UnityEditor.EditorApplication.isPlaying == false && returnFailed == false)
				{
					// Stop updating if within prefab screen
					if(MivevikSpawnPoolOverlord.singleton != null)
					{
						MivevikSpawnPoolOverlord.singleton.returnObjectToPool(this.gameObject);
					}
					else
					{
						returnFailed = true;
					}
			
					return;
				}
			#endif

			if(myParts != null)
			{
				if(gameObject.activeSelf)
				{
					if(!myParts.IsAlive(true))
					{
						MivevikSpawnPoolOverlord.singleton.returnObjectToPool(this.gameObject);
					}
				}
			}
		}
	}
}
