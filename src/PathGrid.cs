using UnityEngine;


/// <summary>
/// Волновая матрица пути до цели по тайлам сцены.
/// Для создания волновой матрицы используется функция FillAround, запускаемая из FillPath, при этом матрица создается заново.
/// Заполнение идет волной от ячейки цели с учетом перепада высоты между соседними ячейками.
/// Так же возвращается расстояние по уровням между объектом и целью.
/// </summary>
[AddComponentMenu("Project/Path/PathGrid")]
public class PathGrid : MonoBehaviour {

	public Transform Target;
	protected static Vector3 target;
	protected static Vector3 centr;
	protected static Vector3 localCentr;
	//ширина карт
	public double Wight = 5;
	//длинна карты
	public double Lenght = 5;
	//высота сканирования
	public double Height = 20;
	//размер одного тайла по графу
	public double StepGrid = 0.1;
	
	public double MaxDestruction = 0.02;
	
	public string EnemyTag = "Enemy";
	
	protected static double SGrid;
	protected static double MDestruction;
	protected static float[] Matrix;
	protected static float[] Flight;
	protected static int matrixx = 0;
	protected static int[] PathMatrix;
	protected static int[] PathFlight;
	static string EnTag;
	//доп переменные
	//переменная сбора танных по полю
	static int stekcount = 0;
	//перебираемые
	static int[] steka;
	//записываемые
	static int[] stekb;
	static int Wsize;
	static int Lsize;
	protected static int adaptiveLevel = 700;
	protected static int adaptiveFLevel = 700;
	//расстояния до соседних элементов
	static int[] xadd8 = {0, 1, 1, 1, 0, -1, -1, -1};
	static int[] yadd8 = {1, 1, 0, -1, -1, -1, 0, 1};
	static int[] xadd = {0, 1, 0, -1};
	static int[] yadd = {1, 0, -1, 0};
	
	protected static Vector3 TempTarget;
	
	void Awake()
	{
		Scan();
	}
	
	// Use this for initialization
	void Start () {
		Scan();
	}
	
	// Update is called once per frame
	void Update () {
		if (Target != null)
			target = Target.position;
		// The grid is rebuilt from raycasts every frame before refilling, so any change to the
		// scene shows up on the next frame.
		Scan();
		if (Target != null)
		{
			FillTarget(Target.position);
		}
	}
	//сохранитение настроек и создание матрицы
	void Scan()
	{
		// Grid is Lsize cells along world X by Wsize along world Z; index is xCell * Wsize +
		// zCell. With 5 / 0.1 that is 50 by 50.
		Wsize = (int)(Wight/StepGrid);
		Lsize = (int)(Lenght/StepGrid);
		SGrid = StepGrid;
		MDestruction = MaxDestruction;
		EnTag = EnemyTag;
		Matrix = new float[Wsize*Lsize];
		Flight = new float[Wsize*Lsize];
		
		matrixx = Wsize;
			
		RaycastHit hit = new RaycastHit();
		localCentr = new Vector3((float)(-Lenght*0.5f), 0, (float)(-Wight*0.5f));
		centr = localCentr + transform.position;
		int cnt = 0;
		for (int k = 0; k < Lsize; k++)
		{
			for (int i = 0; i < Wsize; i++)
			{
				//создаем рай
				Ray ray = new Ray(new Vector3((float)(k*StepGrid), (float)Height, (float)(i*StepGrid))+centr, Vector3.down);
				//объект в который будт записана инфа о коллайдере в который врезался луч
				
				//если луч врезался
				if (Physics.Raycast(ray, out hit, 100, ~(1 << 8 | 1 << 10)))
				{
					Matrix[cnt] = hit.point.y;
				}
				else
				{
					Matrix[cnt] = centr.y;
				}
				cnt++;
				
			}
		}
		
		
		cnt = 0;
		for (int k = 0; k < Lsize; k++)
		{
			for (int i = 0; i < Wsize; i++)
			{
				//создаем рай
				Ray ray = new Ray(new Vector3((float)(k*StepGrid), (float)Height, (float)(i*StepGrid))+centr, Vector3.down);
				//объект в который будт записана инфа о коллайдере в который врезался луч
				
				//если луч врезался
				if (Physics.Raycast(ray, out hit, 100, ~(1 << 8 | 1 << 9 | 1 << 10)))
				{
					Flight[cnt] = hit.point.y;
				}
				else
				{
					Flight[cnt] = centr.y;
				}
				cnt++;
				
			}
		}
		
		
	}
	//гизмо
	void OnDrawGizmos()
	{
		if (Matrix == null)
		{
			Scan();
		}
		Vector3 xyz;
		int Wsize = (int)(Wight/StepGrid);
		int Lsize = (int)(Lenght/StepGrid);
		int cnt = 0;
		float add = (float)(StepGrid*0.1f);
		Vector3 CubeSize = new Vector3(add, add, add);
		Vector3 centr = new Vector3((float)(-Lenght*0.5f+transform.position.x), 0, (float)(-Wight*0.5f+transform.position.z));
		for (int k = 0; k < Lsize; k++)		
		{
			for (int i = 0; i < Wsize; i++)
			{
				xyz = new Vector3((float)(k*StepGrid), Matrix[cnt], (float)(i*StepGrid))+centr;
				
				if (PathMatrix != null)
				{
					float a = (float)PathMatrix[cnt]/adaptiveLevel;
					Gizmos.color = new Color(a, a, a);
				}
				
				Gizmos.DrawCube(xyz, CubeSize);
				cnt++;
			}
		}
	}
	//заполняет матрицу
	static void FillAround(int x, int y, int level)
	{
		//индекс массива
		int index = x*matrixx+y;
		//если мы не пытаемся заполнить ячейку за пределом поля, а такое может быть, если это не запустить изначально
		if (x >= 0 && x < Lsize && y >= 0 && y < Wsize)
		{
			for (int i = 0; i < 4; i++)
			{
				int newX = x + xadd[i];
				int newY = y + yadd[i];
				
				int nextIndex = newX*matrixx+newY;
				
				// Neighbours are joined only when their heights differ by less than
				// MaxDestruction; a larger step ends the wave there.
				if (newX >= 0 && newX < Lsize && newY >= 0 && newY < Wsize && Mathf.Abs(Matrix[nextIndex]-Matrix[index])<MDestruction)
				{
					//если заполняем поле с большим значением, значит оно было заполнено ранее,
					//но оно точно имело приоритетней большую метку, поэтому мы прекращаем заполнение этого "пути" дальше
					if (PathMatrix[nextIndex] < level)
					{
						PathMatrix[nextIndex] = level;
						//добавляем в стек записз перебиравшую полв грани
						//потом это будет позци заполняемая позже
						steka[stekcount] = newY;
						stekcount++;
						steka[stekcount] = newX;
						stekcount++;
					}
				}
			}
		}
	}
	//заполняем поле по степени удалленности от цели
	static void FillPath(int x, int y, int level)
	{
		//ограничение(хотя оно вряд-ли понадобится, но возможно в будущем)
		if (level <= 0)
			return;
		//создаем столько памяти, избавляя себя от будущих проблем
		//не забываем обнулить сбор активных точек грани
		PathMatrix = new int[Wsize*Lsize];
		//одной памяти мало, мы запишем первый элемент
		PathMatrix[x*matrixx+y] = level;
		//со слдцующего уровня начинаем активное заполнение считая, что эта ячейка уже обработанан и заполнена
		level--;
		//ну вот зачем он здесь?? хотя, если мы создадм стек для каждого заполнени поля, то нагрузка на сборку мусора будет невероятной
		//лучше пустим статью переменную, хоть и не так доледна была бы работать эта проблема
		steka = new int[(Wsize+Lsize)*4];
		//заполним вокруг
		FillAround(x, y, level);
		// Runs one wave ring per level. When a ring adds nothing, adaptiveLevel drops by the
		// unused levels; each ring that does add raises it by one, so the starting level tracks
		// how far the last wave needed to go.
		while (level > 0)
		{
			//считаем
			level--;
			//сохраняем стек для обработки
			stekb = steka;
			//создаем новый
			steka = new int[(Wsize+Lsize)*4];
			//записываем длину, чтоб после сразу стереть значение в самой переменной
			int lstek = stekcount;
			stekcount = 0;
			//перебираем все, что нашлось заполнить
			for (int i = 0; i < lstek; i+=2)
			{
				//заполняем, основна программа-функция, которая обрабатывает ячейку
				FillAround(stekb[i+1], stekb[i], level);
			}
			//если не было записаноы ячеек для перебора, значит матрица заполнена полностью и можнно покинуть функцию
			if (stekcount == 0)
			{
				adaptiveLevel -= level;
				return;
			}
			if (stekcount > 0)
			{
				adaptiveLevel++;
			}
		}
	}
	
	static void FlightAround(int x, int y, int level)
	{
		//индекс массива
		int index = x*matrixx+y;
		//если мы не пытаемся заполнить ячейку за пределом поля, а такое может быть, если это не запустить изначально
		if (x >= 0 && x < Lsize && y >= 0 && y < Wsize)
		{
			//заполняем во все стороны
			for (int i = 0; i < 4; i++)
			{
				//получаем координаты
				int newX = x + xadd[i];
				int newY = y + yadd[i];
				
				//в индекс перести не можем, только после проверок
				int nextIndex = newX*matrixx+newY;
				
				if (newX >= 0 && newX < Lsize && newY >= 0 && newY < Wsize && Mathf.Abs(Flight[nextIndex]-Flight[index])<MDestruction)
				{
					//если заполняем поле с большим значением, значит оно было заполнено ранее,
					//но оно точно имело приоритетней большую метку, поэтому мы прекращаем заполнение этого "пути" дальше
					if (PathFlight[nextIndex] < level)
					{
						PathFlight[nextIndex] = level;
						//добавляем в стек записз перебиравшую полв грани
						//потом это будет позци заполняемая позже
						steka[stekcount] = newY;
						stekcount++;
						steka[stekcount] = newX;
						stekcount++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns target level minus this cell's level: the number of wave steps between them, 0 when
	/// off the grid or before any fill.
	/// </summary>
	public static int GetLenght(Vector3 stay)
	{
		if (PathMatrix == null)
		{
			return 0;
		}
		
		Vector3 dirv = stay-centr;
		float cellsPerUnit = 1f/(float)SGrid;
		dirv*=cellsPerUnit;
		//округял координаты, чтоб определить точку массива
		int x = (int)Mathf.Floor(dirv.x+0.5f);
		int y = (int)Mathf.Floor(dirv.z+0.5f);
		//если находимся вне массива, то возвращаемся в нулевое значение(максимум)
		if (x < 0 || x >= Lsize || y < 0 || y >= Wsize)
		{
			return 0;
		}
		//индекс массива
		int index = x*matrixx + y;
		//смотрим уровень
		int stay_level = PathMatrix[index];
		
		//повторяем икс процесс, но для цили
		dirv = target-centr;
		dirv *= cellsPerUnit;
		x = (int)Mathf.Floor(dirv.x+0.5f);
		y = (int)Mathf.Floor(dirv.z+0.5f);
		
		if (x < 0 || x >= Lsize || y < 0 || y >= Wsize)
		{
			return 0;
		}
		index = x*matrixx + y;
		int tar_level = PathMatrix[index];
		
		//отняем разницу уровней
		return tar_level - stay_level;
	}
	
	//то же самое, что и с путём, только для полёта
	static void FillFlight(int x, int y, int level)
	{
		//ограничение(хотя оно вряд-ли понадобится, но возможно в будущем)
		if (level <= 0)
			return;
		//создаем столько памяти, избавляя себя от будущих проблем
		//не забываем обнулить сбор активных точек грани
		PathFlight = new int[Wsize*Lsize];
		//одной памяти мало, мы запишем первый элемент
		PathFlight[x*matrixx+y] = level;
		//со слдцующего уровня начинаем активное заполнение считая, что эта ячейка уже обработанан и заполнена
		level--;
		//ну вот зачем он здесь?? хотя, если мы создадм стек для каждого заполнени поля, то нагрузка на сборку мусора будет невероятной
		//лучше пустим статью переменную, хоть и не так доледна была бы работать эта проблема
		steka = new int[(Wsize+Lsize)*4];
		//заполним вокруг
		FlightAround(x, y, level);
		while (level > 0)
		{
			//считаем
			level--;
			//сохраняем стек для обработки
			stekb = steka;
			//создаем новый
			steka = new int[(Wsize+Lsize)*4];
			//записываем длину, чтоб после сразу стереть значение в самой переменной
			int lstek = stekcount;
			stekcount = 0;
			//перебираем все, что нашлось заполнить
			for (int i = 0; i < lstek; i+=2)
			{
				//заполняем, основна программа-функция, которая обрабатывает ячейку
				FlightAround(stekb[i+1], stekb[i], level);
			}
			//если не было записаноы ячеек для перебора, значит матрица заполнена полностью и можнно покинуть функцию
			if (stekcount == 0)
			{
				adaptiveFLevel -= level;
				return;
			}
			if (stekcount > 0)
			{
				adaptiveFLevel++;
			}
		}
	}
	
	//вызывать при запросе о цели(x, y - координаты саой цели, target.transform.position)
	static void FillTarget(Vector3 target)
	{
		TempTarget = target;
		Vector3 dirv = target-centr;
		float cellsPerUnit = 1f/(float)SGrid;
		dirv*=cellsPerUnit;
		int x = (int)Mathf.Floor(dirv.x+0.5f);
		int y = (int)Mathf.Floor(dirv.z+0.5f);
		if (x < 0 || x >= Lsize || y < 0 || y >= Wsize)
		{
			return;
		}
		
		FillPath(x, y, adaptiveLevel);
		FillFlight(x, y, adaptiveFLevel);
	}
	
	public static Vector3 GetTarget()
	{
		return target;
	}
	
	public static bool TestLock(Vector3 position)
	{
		Vector3 dirv = position-centr;
		float cellsPerUnit = 1f/(float)SGrid;
		dirv*=cellsPerUnit;
		int x = (int)Mathf.Floor(dirv.x+0.5f);
		int y = (int)Mathf.Floor(dirv.z+0.5f);
		int index = x*matrixx+y;
		if (PathMatrix == null)
		{
			return true;
		}
		
		// Marks the cell with height -1 so its neighbours' height check cuts it out of the wave,
		// then refills and reports true when some enemy is left with no direction.
		if (x >= 0 && x < Lsize && y >= 0 && y < Wsize)
		{
			Matrix[index] = -1;
		}
		FillTarget(target);
		
		GameObject[] obj = GameObject.FindGameObjectsWithTag(EnTag);
		foreach (GameObject a in obj)
		{
			if (PathDir(a.transform.position).sqrMagnitude == 0)
			{
				return true;
			}
		}
		
		
		return false;
	}
	
	//возвращает напрвление лучшего тайла
	public static Vector3 PathDir(Vector3 stay)
	{
		return PathDir(stay, 0.5f);
	}
	
	/// <summary>
	/// Picks the 8-neighbour with the highest level. Farther than distance from the own cell
	/// centre, it heads to that centre unless this points away from the best neighbour; within it,
	/// it heads to the neighbour. Zero when no neighbour is higher.
	/// </summary>
	public static Vector3 PathDir(Vector3 stay, float distance)
	{
		//если матрица пуста, то возвращается нулевое значение
		if (PathMatrix == null)
		{
			return new Vector3(0, 0, 0);
		}
		//смотрим откуда мы пришли
		Vector3 dirv = stay-centr;
		float cellsPerUnit = 1f/(float)SGrid;
		dirv*=cellsPerUnit;
		//округял координаты, чтоб определить точку массива
		int x = (int)Mathf.Floor(dirv.x+0.5f);
		int y = (int)Mathf.Floor(dirv.z+0.5f);
		//индекс массива
		int index = x*matrixx + y;
		//если находимся вне массива, то возвращаемся в нулевое значение(максимум)
		if (x < 0 || x >= Lsize || y < 0 || y >= Wsize)
		{
			return new Vector3(0, 0, 0);
		}
		//смотрим уровень
		int level = PathMatrix[index];
		//записываем координаты
		Vector3 cor = new Vector3((float)(x*SGrid)+centr.x, Matrix[index], (float)(y*SGrid)+centr.z)-stay;
		//записываем в сомнительное напрвление
		Vector3 max = new Vector3(0, 0, 0);
		//перебираем 8-сосе ячейки, в поиске лучшей ячейки
		for (int i = 0; i < 8; i++)
		{
			int newX = x + xadd8[i];
			int newY = y + yadd8[i];
			int nextIndex = newX*matrixx + newY;
			
			if (newX >= 0 && newX < Lsize && newY >= 0 && newY < Wsize && level < PathMatrix[nextIndex])
			{
				level = PathMatrix[nextIndex];
				max = new Vector3((float)(newX*SGrid)+centr.x, Matrix[nextIndex], (float)(newY*SGrid)+centr.z)-stay;
			}
		}
		//если мы слишком далеко от лучшей ячейки, то вернем направление к ячейке, если поинуть радиус и ячейка не является тупиком
		if (cor.sqrMagnitude > distance*distance)
		{
			if (max.sqrMagnitude == 0)
			{
				return max;
			}
			if (Vector3.Dot(cor, max)<0)
			{
				cor = max;
			}
			return cor.normalized;
		}
		//в любом случае(если мы в радиусе, то возвращаем напрваление тайла)
		return max.normalized;
	}
	
	//тоже, что и с наземным путём, но теперь будет просто векторное нзаначение, без ограничения координат и ниуда ничего покинуть нельзя
	public static Vector3 FilightDir(Vector3 stay)
	{
		return FilightDir(stay, 0.001f);
	}
	
	public static Vector3 FilightDir(Vector3 stay, float distance)
	{
		//если матрица пуста, то возвращается нулевое значение
		if (PathFlight == null)
		{
			return new Vector3(0, 0, 0);
		}
		//смотрим откуда мы пришли
		Vector3 dirv = stay-centr;
		float cellsPerUnit = 1f/(float)SGrid;
		dirv*=cellsPerUnit;
		//округял координаты, чтоб определить точку массива
		int x = (int)Mathf.Floor(dirv.x+0.5f);
		int y = (int)Mathf.Floor(dirv.z+0.5f);
		//индекс массива
		int index = x*matrixx + y;
		//если находимся вне массива, то возвращаемся в нулевое значение(максимум)
		if (x < 0 || x >= Lsize || y < 0 || y >= Wsize)
		{
			return new Vector3(0, 0, 0);
		}
		//смотрим уровень
		int level = PathFlight[index];
		//записываем координаты
		Vector3 cor = new Vector3((float)(x*SGrid)+centr.x, Flight[index], (float)(y*SGrid)+centr.z)-stay;
		//записываем в сомнительное напрвление
		Vector3 max = new Vector3(0, 0, 0);
		//перебираем 8-сосе ячейки, в поиске лучшей ячейки
		for (int i = 0; i < 8; i++)
		{
			int newX = x + xadd8[i];
			int newY = y + yadd8[i];
			int nextIndex = newX*matrixx + newY;
			
			if (newX >= 0 && newX < Lsize && newY >= 0 && newY < Wsize && level < PathFlight[nextIndex])
			{
				level = PathFlight[nextIndex];
				max = new Vector3((float)(newX*SGrid)+centr.x, Flight[nextIndex], (float)(newY*SGrid)+centr.z)-stay;
			}
		}
		//если мы слишком далеко от лучшей ячейки, то вернем направление к ячейке, если поинуть радиус и ячейка не является тупиком
		if (cor.sqrMagnitude > distance*distance)
		{
			if (max.sqrMagnitude == 0)
			{
				return max;
			}
			if (Vector3.Dot(cor, max)<0)
			{
				cor = max;
			}
			return cor.normalized;
		}
		//в любом случае(если мы в радиусе, то возвращаем напрваление тайла)
		return max.normalized;
	}
	
}
