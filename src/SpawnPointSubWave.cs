using System;
using System.Collections;
using UnityEngine;
using PathologicalGames;

/// <summary>
/// Serializable so Unity stores it as an element of SpawnPointEnemy.arrSubWaves.
/// </summary>
[Serializable()]
public class SpawnPointSubWave {
    //Variables controladoras del comportamiento interno de la subwave
    public RestZone restZone;       // Uspawnt pos por defecto para respawn

    /* Mientras arrEnemyAttributes sea null, es que no se ha spawneado nada */
    bool bCompletada = false;               //Si esta subwave esta terminada (Sus enemigos muertos o de baja en batalla) invoca al Check
    /// <summary>
    /// Set only after StartSpawn has spawned every enemy. Until then CheckCompleted reports false,
    /// unless the subwave is already marked complete or its enemy array is empty.
    /// </summary>
    bool spawned = false;
    /// <summary>
    /// Same index as arrIndexEnemies; SummonEnemy appends extra entries after the configured ones.
    /// </summary>
    EnemyAttributes[] arrEnemyAttributes;   //Referencias a los enemigos para poder comprobar su estado
    int iTotalEnemies;                      //Cantidad de enemigos totales; ahorramos tiempo guardando este dato
    SpawnPointEnemy spawnParent;            //Referencia al spawn que invoka esta subwave para asi poder volver a hacer spawn en caso de que alguno de sus enemigos sea derrotado
    public bool markEnemiesAsBoss;

    //Array que contiene las referencias a los enemigos que compondran esta subwave
    public float[] arrTimeEnemies = new float[0];   //Tiempo que transcurre entre los spawns de cada enemigo
    /// <summary>
    /// arrTimeEnemies must be at least this long. The IA, HP, level and speed-spawn arrays may be
    /// shorter, and missing entries keep the prefab defaults.
    /// </summary>
    public int[] arrIndexEnemies = new int[0];      //Permite saber, mediante indices, a que prefab nos referimos
	public int[] arrIndexLvl = new int[0];			//Level de los enemigos
    public int[] arrIndexIA = new int[0];           //Variante de IA que queremos en el enemingo a generar
    public float[] arrIndexHP = new float[0];  		//Cantidad inicial de HP de cada enemigo
    public bool[] arrIndexSpeedSpawn = new bool[0]; //Conjunto de valores donde ciertos enemgios se inicializan con mayor power

    /// <summary>
    /// -1 skips the wait; any other value is passed to EnemiesWave.allowSpawn.
    /// </summary>
    public int activeWhen = -1;              //Indice de subwave que debe de finalizar antes de que esta pueda empezar. Si vale -1 siempre acaba

    /* Funcion que inicializa el spawn de los enemigos de la subwave */
    public System.Collections.IEnumerator StartSpawn(SpawnPointEnemy parent) {
        //Guardamos una referencia al parent que invoca a esta subwave (spawnpointenemy)
        spawnParent = parent;
        //La inicializamos el resto de variables necsarias
        iTotalEnemies= arrIndexEnemies.Length; //Cantidad de enemigos en esta subwave
        // Slots stay null until each enemy spawns. The spawned flag keeps CheckCompleted from
        // counting these nulls as dead.
        arrEnemyAttributes = new EnemyAttributes[iTotalEnemies];

        //Foreach enemies -> hacer spawn del enemigo cn i 
		bool IsNewGamePlus = PersistentData.FindPersistenData ().IsNewGamePlus;

        //Eeeste sera el metodo de spawn de cada enemigo:
        for (int i=0; i< arrIndexEnemies.Length; i++) {
            // Speed spawn cuts the delay short once the wave has no alive enemies, so the next
            // enemy appears at once.
            if(arrIndexSpeedSpawn!=null && arrIndexSpeedSpawn.Length>i && arrIndexSpeedSpawn[i]) {
                //Si hay que aplicar speedspawn
                float startAt = Time.time;
                while (Time.time < startAt + arrTimeEnemies[i] && AliveEnemies()) {
                    yield return 0;
                }
            }
            else {
                // A normal delay always waits the full time.
                yield return new WaitForSeconds(arrTimeEnemies[i]);
            }

			// arrIndexEnemies indexes the pool's per-prefab list, so reordering that list changes
			// which enemy spawns.
			Transform enemyPrefab = SpawnPointEnemy.EnemyPool._perPrefabPoolOptions[arrIndexEnemies[i]].prefab;
			GameObject enemyInstance = SpawnPointEnemy.EnemyPool.Spawn(enemyPrefab, parent.transform.position, parent.transform.rotation).gameObject;
		
            // -1 or a missing entry keeps the prefab's own IA.
            if(arrIndexIA.Length>i && arrIndexIA[i]>-1) {
				enemyInstance.GetComponent<IA>().SetSecondaryIA(arrIndexIA[i]);
            }

            arrEnemyAttributes[i] = enemyInstance.GetComponent<EnemyAttributes>();

            //Modifica la potencia del enemigo
            if(arrIndexHP.Length>i && arrIndexHP[i]>0) {
                // Only positive values replace the prefab's HP.
                arrEnemyAttributes[i].SetMaxHP(arrIndexHP[i]);
            }
			
			//Body level
			if(arrIndexLvl.Length>i && arrIndexLvl[i]>0) {
				// New Game Plus adds 3 levels, so level 4 becomes 7. A level of 0 or a missing
				// entry keeps the prefab level.
				arrEnemyAttributes[i].nivel = arrIndexLvl[i] + (IsNewGamePlus?3:0);
			}
			
			//Define if enemy is a boss
            if(this.GetWave!=null && this.GetWave.markEnemiesAsBoss || markEnemiesAsBoss) {
                // The enemy is a boss if either the wave or this subwave is flagged.
                arrEnemyAttributes[i].isBoss = true;
            }

            if(this.GetWave != null && this.GetWave.autoTargetOnSpawn) {
				arrEnemyAttributes[i].targetOnSpawn = true;
			}

			//Agregamos el enemgio al nivel
			SpawnPointEnemy.LevelEnemies.AddEnemy(enemyInstance, this);
		}

        spawned = true;
    }

    /// <summary>
    /// Null until StartSpawn stores spawnParent.
    /// </summary>
    public EnemiesWave GetWave {
        get {
            if (spawnParent != null)
                return spawnParent.GetWave;
            return null;
        }
    }

    /// <summary>
    /// Configured enemies only; summoned ones are not counted.
    /// </summary>
    public int Count {
        get {
            return arrIndexEnemies.Length;
        }
    }

    /* Metodo que comprueba si alguno de los enemigos de la subwave esta a 
     * dentro de su rango de detecion de algun objetivo */
    bool AliveEnemies() {
        // Called only during StartSpawn, which SpawnPointEnemy runs only when it has a wave.
        return GetWave.AliveEnemies();
    }

    public EnemyAnimationController[] GetAllEnemies() {
        EnemyAnimationController[] listAnimations= new EnemyAnimationController[arrIndexEnemies.Length];
		// Prefabs are read from the LevelAttributes resource, not the running pool, so nothing is
		// spawned. The result holds prefab components, not live enemies.
		GameObject levelAttributes = Resources.Load("Prefabs/LevelAttributes") as GameObject;
		SpawnPool enemyPool = levelAttributes.transform.FindChild("Pooling/Pool_Enemy").GetComponent<SpawnPool>();
        for (int i = 0; i < arrIndexEnemies.Length; i++) {
			Transform enemyTF = enemyPool._perPrefabPoolOptions[arrIndexEnemies[i]].prefab;
            listAnimations[i] = enemyTF.gameObject.GetComponent<EnemyAnimationController>();
        }

        return listAnimations;
    }

    //////////////////////////////////////
    /// <summary>
    /// Funciones de control y algorimo presente en cada subwave
    /// </summary>

	//Marca como sin completar, útil para oleadas ciclicas, es decir: que se reinician constantemente
    public void SetUncompleted()
    {
		// Both flags are reset so a cyclic wave can spawn and complete again.
		bCompletada = false;
		spawned = false;
    }
    
    public bool IsWaveCompleted()
    {
        return bCompletada;
    }

    //que espere hasta que termine esta oleada
    public System.Collections.IEnumerator WaitForFinal()
    {
        // Only CheckCompleted sets bCompletada, so this waits until something calls it and it
        // succeeds.
        while (!bCompletada)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Once complete, a subwave stays complete until SetUncompleted is called.
    /// </summary>
    public bool CheckCompleted()
    {
        //Codigo que comprueba si se ha terminado esta oleada

        //que espere hasta que termine esta oleada  || no hay pero que no te la marque como no completada	
		if( bCompletada || ( arrEnemyAttributes != null && arrEnemyAttributes.Length == 0 ) )
        {
            //Si no ha sido marcada como acabada anteriormente entonces de una pasada
            bCompletada = true;
            return true;
        }
        //caso en que nunca se hizo spawn
        if(!spawned)
        {
            return false; 
        }

		//cuenta los enemigos muertos
        int enemiesDeath = 0;
		// Null entries count as dead. Summoned enemies are included because iTotalEnemies grows
		// with them.
		foreach( EnemyAttributes enemy in arrEnemyAttributes)
        {
			//si no existe o esta muerto...
			if ( null == enemy || enemy.IsDead ){
				++enemiesDeath;
				//si el contador ha llegado al total = se ha acabado la oleada
				if (enemiesDeath == iTotalEnemies) {
					bCompletada = true;
					return true;
				}
			}
        }
        //Si todavia queda algun enemigo marcamos la oleada como incompleta
        return false;
    }

    /**
     * Metodo publico que permite efectuar de nuevo la respawn desde la proxima
     * checkpoint mas cercana de algun enemigo de esta subwave
     */
    public void Respawn(EnemyAttributes currEnemy) {
        //Seguidamente creamos el objeto con la misma pos que el checkpoint
        if(restZone == null) {
            // Without a rest zone the defeated enemy is not brought back.
            return;
        }

		bool IsNewGamePlus = PersistentData.FindPersistenData ().IsNewGamePlus;

        // Replaces the defeated enemy's slot with a fresh instance placed at the rest zone.
        for (int i = 0; i < arrEnemyAttributes.Length; i++) {
            if (arrEnemyAttributes[i] == currEnemy) {

				Transform enemyPrefab = SpawnPointEnemy.EnemyPool._perPrefabPoolOptions[arrIndexEnemies[i]].prefab;
				GameObject enemyInstance = SpawnPointEnemy.EnemyPool.Spawn(enemyPrefab, restZone.transform.position, restZone.transform.rotation).gameObject;
			
			    //Si el enemigo no se inicializa igual que la primera vez, aqui le podemos decir en que variante de la IA queremos que se inicialize
			
                if(arrIndexIA.Length>i && arrIndexIA[i]>-1) {
					enemyInstance.GetComponent<IA>().SetSecondaryIA(arrIndexIA[i]);
                }

                arrEnemyAttributes[i] = enemyInstance.GetComponent<EnemyAttributes>();

                //Modifica la potencia del enemigo
                if (arrIndexHP.Length > i && arrIndexHP[i] > 0) {
                    arrEnemyAttributes[i].SetMaxHP(arrIndexHP[i]);
                }
				
				//Body level
				if(arrIndexLvl.Length>i && arrIndexLvl[i]>0) {
					arrEnemyAttributes[i].nivel = arrIndexLvl[i] + (IsNewGamePlus?3:0);
				}

				//Registramos nuevamente el objeto en la posicion para que pueda atacar desde el principio
				SpawnPointEnemy.LevelEnemies.AddEnemy(enemyInstance, this);
            }
        }
        
    }


    /////////////////////////////////////////
    /// <summary>
    /// Funciones de utilidad para su uso en el LevelDesginTool
    /// </summary>
    public void AddEnemy(int iType, float fTime) {
        // Null arrays are treated as empty, and Array.Resize creates them.
        int iIndex = (arrIndexEnemies != null) ? arrIndexEnemies.Length : 0;
        Debug.Log ("Añadiendo enemigo con indice: " + iIndex);
        Array.Resize<int>(ref arrIndexEnemies, iIndex + 1);
        Array.Resize<float>(ref arrTimeEnemies, iIndex + 1);
        Array.Resize<float>(ref arrIndexHP, iIndex + 1);
        Array.Resize<int>(ref arrIndexLvl, iIndex + 1);


        // The old IA length is kept so only new slots get -1, the default IA. New HP and level
        // slots stay 0, which also means default.
        int oldIALength = (arrIndexIA != null) ? arrIndexIA.Length : 0;
        Array.Resize<int>(ref arrIndexIA, iIndex + 1);
        
        for(int i=oldIALength; i<arrIndexIA.Length; i++) {
            arrIndexIA[i]=-1;
        }

        arrIndexEnemies[iIndex] = iType;
        arrTimeEnemies[iIndex] = fTime;
    }

    public void SummonEnemy(EnemyAttributes enemyAttr) {
        iTotalEnemies++;
        // A summoned enemy joins the completion count, so the subwave does not finish until it
        // dies too.
        Array.Resize<EnemyAttributes>(ref arrEnemyAttributes, iTotalEnemies); //Metodo + lento ya que realiza una copia de los elementos del array, pero es mucho mas legible
        arrEnemyAttributes[iTotalEnemies - 1] = enemyAttr;
    }

    public void DeleteLastEnemy() {
        // Trims the last entry from each per-enemy array; does nothing when there are none.
        if (arrTimeEnemies.Length > 0) {
            int iIndex = (arrIndexEnemies != null) ? arrIndexEnemies.Length - 1 : 0;
            Array.Resize<float>(ref arrTimeEnemies, iIndex);
            Array.Resize<int>(ref arrIndexEnemies, iIndex);
            
            Array.Resize<int>(ref arrIndexIA, iIndex);

            Array.Resize<float>(ref arrIndexHP, iIndex);
            Array.Resize<int>(ref arrIndexLvl, iIndex);
        }
    }
}
