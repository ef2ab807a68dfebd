using System;
using System.Collections;
using UnityEngine;
using PathologicalGames;


public class SpawnPointEnemy : MonoBehaviour {
    public SpawnPointSubWave[] arrSubWaves;
    public RestZone restZone;   //Referencia al RestZone

    public bool allowsTeleport = true;

	//La oleada de enemigos a la que pertenece
	protected EnemiesWave enemiesWaveParent;
    public EnemiesWave GetWave { get { return enemiesWaveParent; }}


	//Variables para el comportamiento en la oleada
	private int currentWave = -1;
    //En caso que exista, el indice de la oleada que acabo la mision
	public int finishedAtWave = -1;
    
	// acceso a enemigos del nivel
	static LevelEnemies levelEnemies = null;
    /// <summary>
    /// Static caches shared by every spawn point; each Start reassigns them.
    /// </summary>
    static SpawnPool enemiesPool;

    public static LevelEnemies LevelEnemies {
        get {
            if(levelEnemies== null) {
                levelEnemies= global::LevelEnemies.GetLevelEnemies();
            }
            return levelEnemies;
        }
    }

	/// <summary>
	/// Fetched on first use if no Start has set it yet.
	/// </summary>
	public static SpawnPool EnemyPool {
        get {
            if (enemiesPool == null) {
                enemiesPool = PoolManager.Pools["Enemy"];
            }
            return enemiesPool;
        }
    }

    //Called on initialization
    void Start () {

		enemiesPool = PoolManager.Pools["Enemy"];
		levelEnemies = global::LevelEnemies.GetLevelEnemies();


		//Guardar referencia en las variables de la oleada
		enemiesWaveParent = this.transform.parent.GetComponent<EnemiesWave>();

        //Asignar el restZone de las subwaves en caso de aun no haberlo hecho
        foreach (SpawnPointSubWave subWave in arrSubWaves) {
            // Subwaves without their own rest zone inherit this spawn point's.
            if (subWave.restZone == null) {
                subWave.restZone = restZone;
            }
        }
    }

    public void InitSpawnEnemies() {
        // The spawn sequence runs as a coroutine owned by this component.
        StartCoroutine(StartSpawn());
    }


    public EnemyAnimationController[] GetAllEnemies() {
        EnemyAnimationController[] listAnimations = new EnemyAnimationController[0];
        // Joins each subwave's prefab controllers in subwave order.
        foreach(SpawnPointSubWave sW in arrSubWaves) {
            foreach(EnemyAnimationController eac in sW.GetAllEnemies()) {
                Array.Resize<EnemyAnimationController>(ref listAnimations, listAnimations.Length + 1);
                listAnimations[listAnimations.Length - 1] = eac;
            }
        }
        return listAnimations;
    }

    /**
     * Funcion comun para todos los spawn points que permite hacer el spawn de enemigos
     * La coleccion de sus enemigos se encuentra agrupada de forma secuencial en un array en el PersistentControl
     * -> Solo puede haber 1 coleccion activa por nivel
     */
    protected System.Collections.IEnumerator StartSpawn() {
        // Without an EnemiesWave parent nothing spawns and EndEnemiesWave is never called.
        if (enemiesWaveParent != null) {

            //Marcar todas las oleadas como no acabadas
            foreach (SpawnPointSubWave subWave in arrSubWaves) {
				// Reset first so a repeated run waits for fresh completion.
				subWave.SetUncompleted();
			}


            int iTotal = arrSubWaves.Length;

            //Hacer spawn de las oleadas secuencialmente
            for (int i = 0; i < iTotal; ++i) {
                //Guardar el indice de la oleada actual
                currentWave = i;

                SpawnPointSubWave subWave = arrSubWaves[i];

                //Esperar hasta poder spawnear esta subwave
                bool canSpawn = false;
                if (subWave.activeWhen != -1) {
                    //Que la otra subwave haya acabado
                    while (!canSpawn) {
                        canSpawn = enemiesWaveParent.allowSpawn(this, subWave.activeWhen);

						//Si la oleada no puede hacer spawn aun, esperar medio segundo
                        if (!canSpawn) {
                            // allowSpawn is polled every half second until it agrees.
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                }

                //Hacer spawn de la subwave, y esperar hasta su finalizacion
                yield return StartCoroutine(subWave.StartSpawn(this));
                // Subwaves run strictly one after another. The next starts only after this one has
                // spawned all its enemies and has been marked complete.
                yield return StartCoroutine(subWave.WaitForFinal());
            }

            //Hemos actgivado todos los enemigos necesarios, ya podemos completar la mision
            finishedAtWave = currentWave;

			//la ultima oleada = me dice que he acabado
            currentWave = 999;
            // Called once, after the last subwave has finished.
            enemiesWaveParent.EndEnemiesWave();
        }
    }

    /// <summary>
    /// -1 before spawning, the running index during it, and 999 once all subwaves are done.
    /// </summary>
    public int GetCurrentWave() {
        return currentWave;
    }

    //Comprueba si queda exactamente un spawn incompleto + lo devuelve
    public SpawnPointSubWave GetRemainingWave() {
        SpawnPointSubWave remaining = null;

        //Search for the only spawn not completed
        foreach (SpawnPointSubWave subWave in arrSubWaves) {
            // Returns null when no subwave, or more than one, is incomplete.
            if (!subWave.IsWaveCompleted()) {
                if (remaining != null) {
                    //Found more than one: Return null!
                    return null;
                } else {
                    remaining = subWave;
                }
            }
        }

        //If it found it, return it, otherwise remaining is null
        return remaining;
    }

    /**
     * Metodo que comprueba que todas las subwaves spawneadas hayan determinado sus condiciones de finalizacion
     */
    public bool CheckFinished() {
        bool finalized = true;

        // There is no early exit, so every subwave's CheckCompleted runs and can set its flag.
        foreach (SpawnPointSubWave s in arrSubWaves) {
            if (!s.CheckCompleted()) {
                finalized = false;
            }
        }

        return finalized;
    }

    /////////////////////////////////////////
    /// <summary>
    /// Funciones de utilidad para su uso en el LevelDesginTool
    /// </summary>
    public void NewWave() {
        SpawnPointSubWave sWave = new SpawnPointSubWave();

        // A null array is treated as empty.
        int iIndex = (arrSubWaves!= null) ? arrSubWaves.Length : 0;
        
        Array.Resize<SpawnPointSubWave>(ref arrSubWaves, iIndex + 1);
        arrSubWaves[iIndex] = sWave;
    }

    public void DeleteLast() {
        int total = arrSubWaves.Length;
        // Nothing happens on an empty array.
        if (total > 0) {
            Array.Resize<SpawnPointSubWave>(ref arrSubWaves, total - 1);
        }
    }

    public void OnDrawGizmosSelected() {
        Gizmos.DrawIcon(transform.position, "enemy");
    }
}
