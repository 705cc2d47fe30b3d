/*
 * Runs small text scripts that change the player's state over time. Script files from the
 * Resources folder "Item scripts" are compiled once into templates keyed by asset name.
 * ExecuteScript adds a copy to the running list, and Update advances every running copy each
 * frame. Each command names a public method of this class, which is found by reflection and
 * invoked with string arguments until the command's time runs out. The running list is saved to
 * player saves as JSON and restored after the item database reports ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using GalteVelReflectionUtility;

public class ScriptExecutor : MonoBehaviour
{
	#region serialize
	/// <summary>
	/// Holds a compiled script plus its run state: commands is the whole program, currentPosition
	/// is the next command to start, executingCommands are those still running, and delay is the
	/// time left in a Wait.
	/// </summary>
	[Serializable]
	public class Script
	{
		public List<Command> executingCommands = new List<Command>();
		public float delay;
		public int currentPosition;
		public List<Command> commands = new List<Command>();
		public string scriptName;
        public List<VariableData> variables;

		/// <summary>
		/// Rebuilds the command, variable and running lists from each entry's Clone result, so the
		/// copy's position, delay and lists move independently of the template.
		/// </summary>
		public Script Clone()
		{
			Script clone = new Script();
			clone.scriptName = scriptName;
			clone.commands = new List<Command>(commands);

			for (int i = 0; i < clone.commands.Count; i++)
			{
				clone.commands[i] = commands[i].Clone();
			}

			clone.variables = new List<VariableData>(variables);

			for (int i = 0; i < clone.variables.Count; i++)
			{
				clone.variables[i] = variables[i].Clone();
			}

			clone.executingCommands = new List<Command>(executingCommands);

            for (int i = 0; i < clone.executingCommands.Count; i++)
            {
                clone.executingCommands[i] = executingCommands[i].Clone();
            }
            
			return clone;
		}

		public bool ScriptIsFinished
		{
			get
			{
                // A script is finished only when nothing is running, every command has been
                // started and no Wait is pending.
                return
                    executingCommands.Count == 0 &&
                    currentPosition == commands.Count &&
                    delay <= 0;
			}
		}

        /// <summary>
        /// Updated script every frame
        /// </summary>
        /// <param name="executor"> object to execute commands on</param>
		public void Advance(ScriptExecutor executor)
		{
            // During a Wait the delay counts down, but commands that have already started keep
            // executing below.
            if(delay > 0)
            {
                delay -= TimeCounter.Instance.RealTimeDeltaTime;
            }
            else
            {
                // Starts commands in order until a Wait. For example, with Heal(10):5; Wait():2;
                // Irradiate(1):1, the first frame starts Heal, meets Wait, sets delay to 2 and
                // returns before Heal executes. Heal then runs on later frames while the delay
                // counts down, and Irradiate starts once the delay reaches zero.
                while(currentPosition < commands.Count)
                {
                    Command currentCommand = commands[currentPosition];
                    // Substitution has to come before Reset, because Reset parses the time text
                    // that substitution may have replaced.
                    currentCommand.SetVariablesAndTime(variables);
                    currentCommand.Reset();
                    
                    // Wait is never invoked by reflection; its parsed time only becomes the
                    // script's delay.
                    if(currentCommand.commandName == "Wait")
                    {
                        delay = currentCommand.timeToFinish;
                        currentPosition++;
                        return;
                    }
                    else
                    {
                        executingCommands.Add(currentCommand);
                        currentPosition++;
                    }
                }
            }
            
            
			for (int i = 0; i < executingCommands.Count; i++)
			{
				Command command = executingCommands[i];
				command.Execute(executor);
			}

			// A command is dropped once its timeToFinish is zero or below, so a command with no
			// time runs exactly once.
			executingCommands.RemoveAll(x => x.IsFinished);
		}
	}

	/// <summary>
	/// A named string value from a script's leading block; its type is kept only as text.
	/// </summary>
	[Serializable]
	public class VariableData
	{
		public string name;
		public string value;
        public string type;
        public static readonly List<char> charactersToSkip = new List<char> { ' ', '\n', '\r', '\t' };

		public VariableData Clone()
		{
			return new VariableData() { name = name, value = value, type = type };
		}

        enum Stage
        {
            Start,
            VariableNameOrEnd,
            VariableValue,
            Type,
        }

		/// <summary>
		/// Reads the leading block with a small state machine that drops whitespace anywhere. Text
		/// before '{' is ignored, a name runs to '=', a value runs to ':' or ';', and an optional
		/// type runs to ';'. For example, "{ hp = 10 : float; t = 5; }" gives hp=10 of type float
		/// and t=5 of type "no type". Parsing stops at the first '}' seen while a name is expected.
		/// </summary>
		public static List<VariableData> Parse(string script)
		{
			Stage currentStage = Stage.Start;
			var builder = new System.Text.StringBuilder();
			List<VariableData> result = new List<VariableData>();

			string currentName = null;
			string currentValue = null;
			string currentType = null;

			for (int i = 0; i < script.Length; i++)
			{
				char currentCharacter = script[i];

				if (charactersToSkip.Contains(currentCharacter))
                {
					continue;
                }

                if(currentStage == Stage.Start)
                {
                    if(currentCharacter == '{')
                    {
                        currentStage = Stage.VariableNameOrEnd;
                    }
                }
                else if(currentStage == Stage.VariableNameOrEnd)
                {
                    if(currentCharacter == '}')
                    {
                        return result;
                    }
                    else if(currentCharacter == '=')
                    {
                        currentName = builder.ToString();
                        builder = new System.Text.StringBuilder();
                        currentStage = Stage.VariableValue;
                    }
                    else
                    {
                        builder.Append(currentCharacter);
                    }
                }
                else if(currentStage == Stage.VariableValue)
                {
                    if (currentCharacter == ':' || currentCharacter == ';')
                    {
                        currentValue = builder.ToString();
                        builder = new System.Text.StringBuilder();

                        bool reachedEnd = currentCharacter == ';';

                        currentStage = reachedEnd ? Stage.VariableNameOrEnd : Stage.Type;

                        if(reachedEnd)
                        {
                            result.Add(new VariableData() {name = currentName, value = currentValue, type = "no type"});
                        }
                    }
                    else
                    {
                        builder.Append(currentCharacter);
                    }
                }
                else if(currentStage == Stage.Type)
                {
                    if (currentCharacter == ';')
                    {
                        if (builder.Length > 0)
                        {
                            currentType = builder.ToString();
                            builder = new System.Text.StringBuilder();
                        }

                        result.Add(new VariableData() { name = currentName, value = currentValue, type = currentType });
                        currentStage = Stage.VariableNameOrEnd;
                    }
                    else
                    {
                        builder.Append(currentCharacter);
                    }
                }
			}

            // Reached when the text ends before that '}' or has no '{' at all; whatever was parsed
            // is still returned.
            Debug.LogError("No closing bracket in variables block");

            return result;
		}
	}

	/// <summary>
	/// One call in a script, written as Name(arg1,arg2):time. The time text is also appended as the
	/// last parameter, which is why rate-based command methods take updateTime as their final
	/// argument.
	/// </summary>
	[Serializable]
	public class Command
	{
		public string[] parameters;
		public string commandName;
		public string time;
		public float timeToFinish;
        public static readonly List<char> charactersToSkip = new List<char> { ' ', '\n', '\r', '\t' };

        enum ParsingStage
        {
            FunctionName,
            Parameters,
            Colomn,
            Time,
        }

		public Command Clone()
		{
			return new Command
			{
				parameters = parameters,
				commandName = commandName,
				time = time,
				timeToFinish = timeToFinish
			};
		}

		/// <summary>
		/// Turns the time text into seconds to run, using the invariant culture so "2.5" means two
		/// and a half on any locale. Empty or missing time gives 0.
		/// </summary>
		public void Reset()
		{
			timeToFinish = string.IsNullOrEmpty(time) ? 0 : float.Parse(time, CultureInfo.InvariantCulture);
		}

		public bool IsFinished
		{
			get { return timeToFinish <= 0; }
		}

		/// <summary>
		/// Replaces, in place, any parameter or time text that equals a variable name with that
		/// variable's value. Since the time is also the last parameter, both copies get
		/// substituted.
		/// </summary>
		public void SetVariablesAndTime(List<VariableData> variables)
		{
			for (int i = 0; i < parameters.Length; i++)
			{
				string currentParameter = parameters[i];
				VariableData targetVariable = variables.Find(x => x.name == currentParameter);

				if(targetVariable != null)
				{
					parameters[i] = targetVariable.value;
				}
			}

			VariableData timeVariable = variables.Find(x => x.name == time);

			if (timeVariable != null)
			{
				time = timeVariable.value;
			}
		}

		/// <summary>
		/// Whitespace is stripped everywhere. The name is read up to '(', arguments are split on
		/// ',' until ')', anything before ':' is skipped, and the rest is the time. For example,
		/// "Heal(hp, 5):t" gives name Heal, parameters [hp, 5, t] and time t, while "Wait():2"
		/// gives parameters ["", 2].
		/// </summary>
		public static Command Parse(string line)
		{
			ParsingStage parsingStage = ParsingStage.FunctionName;
			var builder = new System.Text.StringBuilder();
			string currentName = null;
			List<string> parameters = new List<string>();
			string time = null;

			for (int i = 0; i < line.Length; i++)
			{
				char currentCharacter = line[i];
				bool skipCharacter = charactersToSkip.Contains(currentCharacter);

				if (skipCharacter)
				{
					continue;
				}

                if(parsingStage == ParsingStage.FunctionName)
                {
                    if(currentCharacter == '(')
                    {
                        currentName = builder.ToString();
                        builder = new System.Text.StringBuilder();
                        parsingStage = ParsingStage.Parameters;
                    }
                    else
                    {
                        builder.Append(currentCharacter);
                    }
                }
                else if( parsingStage == ParsingStage.Parameters)
                {
                    if (currentCharacter == ')' || currentCharacter == ',')
                    {
                        parameters.Add(builder.ToString());
                        builder = new System.Text.StringBuilder();
                        if (currentCharacter == ')')
                        {
                            parsingStage = ParsingStage.Colomn;
                        }
                    }
                    else
                    {
                        builder.Append(currentCharacter);
                    }
                }
                else if(parsingStage == ParsingStage.Colomn)
                {
                    if(currentCharacter == ':')
                    {
                        parsingStage = ParsingStage.Time;
                    }
                }
                else if(parsingStage == ParsingStage.Time)
                {
                    builder.Append(currentCharacter);
                    time = builder.ToString();
                }
            }
            
            // Added even when no time was given, in which case the last parameter is null.
            parameters.Add(time);

			Command command = new Command()
			{
				commandName = currentName,
				parameters = parameters.ToArray(),
				time = time
			};

			return command;
		}

		/// <summary>
		/// Picks the first method of the executor whose name matches and whose parameter count
		/// equals the array length, time included. It invokes that method with the strings, then
		/// takes one frame of real time off timeToFinish. The returned flag tells whether time
		/// remains, but Advance checks IsFinished instead.
		/// </summary>
		public bool Execute(ScriptExecutor executor)
		{
			TypeDescriptor scriptContainer = ReflectionUtility.GetDescriptor(executor.GetType());
			MethodDescriptor targetMethod = null;

			//получаем метод
			for (int i = 0; i < scriptContainer.MethodsInfo.MethodsCount; i++)
			{
				MethodDescriptor currentMethod = scriptContainer.MethodsInfo.GetMethodDescriptor(i);

				if (currentMethod.Info.Name == commandName && currentMethod.ParametersCount == parameters.Length)
				{
					targetMethod = currentMethod;
					break;
				}
			}

			if (targetMethod == null)
			{
				Debug.LogError("No method " + commandName + " found");
				return false;
			}

			//выполняем метод
			targetMethod.Info.Invoke(executor, parameters);
            
            timeToFinish -= TimeCounter.Instance.RealTimeDeltaTime;
			return timeToFinish > 0;
		}
	}
    #endregion

	/// <summary>
	/// Key under which the running scripts are stored in player saves.
	/// </summary>
	static readonly string scriptExecutorKey = "script_executor_data";

    List<TextAsset> scriptSources;
    List<TextAsset> ScriptSources
    {
        get
        {
            if(scriptSources == null)
            {
                scriptSources = new List<TextAsset>();
                // Every TextAsset under a Resources folder named "Item scripts" is loaded once and
                // reused for compiling and for includes.
                scriptSources.AddRange(Resources.LoadAll<TextAsset>("Item scripts"));
            }

            return scriptSources;
        }
    }

    Dictionary<string, Script> precompiled;
    Dictionary<string, Script> Precompiled
    {
        get
        {
            if(precompiled == null)
            {
                Precompile();
            }

            return precompiled;
        }
    }

    /// <summary>
    /// Compiles every source once, keyed by asset name. Dictionary.Add throws if two assets share a
    /// name, and a source that fails to compile is stored as null.
    /// </summary>
    void Precompile()
    {
        if(precompiled != null)
        {
            return;
        }
        
        precompiled = new Dictionary<string, Script>();

        List<TextAsset> scriptSources = ScriptSources;

        for (int i = 0; i < scriptSources.Count; i++)
        {
            TextAsset textasset = scriptSources[i];
            precompiled.Add(
                textasset.name,
                CompileScript(textasset.text, textasset.name));
        }
    }

	/// <summary>
	/// The running script copies; this list is the state saved and restored through JsonUtility.
	/// </summary>
	[SerializeField]
	private List<Script> scripts = new List<Script>();
	/// <summary>
	/// ApplyDamage overwrites this instance's amount and type on each call.
	/// </summary>
	private DamageInfo damage = new DamageInfo(0, null, DamageInfo.DamageType.Unknown); //переиспользуем объект

    void Start()
    {
        Precompile();
        //Update every time reloaded -- as a UI behavior script lives throughout all scene transition, but restore its state on each scene
        EventManager.Instance.OnLevelReloadEnd += Reload;
        Reload();
    }

    void OnDestroy()
    {
        EventManager.Instance.OnLevelReloadEnd -= Reload;
    }

    void Reload()
    {
        StartCoroutine(DoReload());
    }

    IEnumerator DoReload()
    {
        yield return StartCoroutine(WaitForDatabaseIsReady());
        Load();
    }

    //Since executed script can add item to inventory, need to wait for load to finish
    protected IEnumerator WaitForDatabaseIsReady()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        while(!Singleton<ItemDatabase>.Instance.Ready)
        {
            yield return wait;
        }
    }

    void Load()
    {
        // With a saved entry, the scripts list is overwritten from JSON, including positions,
        // delays and running commands. Without one, every running script is dropped so none
        // survives the reload.
        if(PlayerSaveManager.HasKey(scriptExecutorKey))
        {
            JsonUtility.FromJsonOverwrite(PlayerSaveManager.LoadSave<string>(scriptExecutorKey), this);
        }
        else
        {
            scripts.Clear();
        }
    }

    void Save()
    {
        // Pretty-printed JSON of this component's serialized fields, which include the scripts
        // list.
        string json = JsonUtility.ToJson(this, true);
        PlayerSaveManager.AddSave(scriptExecutorKey, json);
    }

    void OnEnable()
    {
        EventManager.Instance.OnSaveGame += Save;
    }

    void OnDisable()
    {
        EventManager.Instance.OnSaveGame -= Save;
    }
    #region public methods

    /// <summary>
    /// Runs a copy of the precompiled template, so the same script can run several times at once
    /// with separate progress. An unknown name throws KeyNotFoundException from the dictionary
    /// indexer.
    /// </summary>
    public void ExecuteScript(string scriptName)
	{
		Script targetScript = Precompiled[scriptName];
		Script clonedScript = targetScript.Clone();
		scripts.Add(clonedScript);
	}

	/// <summary>
	/// Returns the shared template itself, not a copy.
	/// </summary>
	public Script GetScript(string scriptName)
	{
		return Precompiled[scriptName];
	}

	/// <summary>
	/// A source that begins with "include:" is replaced by the text of the named script asset, and
	/// the result takes that asset's name. The text up to the first '}' is the variables block. The
	/// rest is split on ';' with blank pieces skipped, so a trailing ';' is harmless.
	/// </summary>
	public Script CompileScript(string script, string scriptName)
	{
		string includeThisScript = "include:";
		if (script.StartsWith(includeThisScript))
		{
            scriptName = script.Substring(includeThisScript.Length).Trim();
            
			TextAsset textAsset = ScriptSources.Find(x => x.name == scriptName);

			if (textAsset == null)
			{
				Debug.LogError("Not found include called: " + scriptName);
				return null;
			}

			script = textAsset.text;
		}

		Script result = new Script();
		result.scriptName = scriptName;
		result.variables = VariableData.Parse(script);

		// Variables are parsed from the full text first; without any '}', the method logs and
		// returns null after that.
		int splitPosition = script.IndexOf('}');

		if(splitPosition == -1)
		{
			Debug.LogError("Variables part of the script is not correct");
			return null;
		}

		string source = script.Substring(splitPosition+1);

		string[] lines = source.Split(';');

		for (int i = 0; i < lines.Length; i++)
		{
			if (string.IsNullOrEmpty(lines[i].Trim()))
            {
                continue;
			}

			Command command = Command.Parse(lines[i]);
			
			if (!string.IsNullOrEmpty(lines[i]))
			{
				result.commands.Add(command);
			}
		}

		return result;
	}

	#endregion

	#region commands implementation
	/// <summary>
	/// Each rate command spreads its amount over updateTime seconds by applying amount / updateTime
	/// times frame time per frame. For example, AddCalories(300):10 adds 30 per second, or about
	/// 300 once the command's 10 seconds run out.
	/// </summary>
	public void AddCalories(string value, string updateTime)
	{
		float amount = float.Parse(value, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.HungryHandler.HungryLevel.Eat(amount / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void ConsumeCalories(string value, string updateTime)
	{
		float amount = float.Parse(value, CultureInfo.InvariantCulture);
		
		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.HungryHandler.HungryLevel.Burn(amount / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void Gidrate(string value, string updateTime)
	{
		float amount = float.Parse(value, CultureInfo.InvariantCulture);
		
		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.HungryHandler.ThirstyLevel.Eat(amount / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void Degidrate(string value, string updateTime)
	{
		float amount = float.Parse(value, CultureInfo.InvariantCulture);
		
		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.HungryHandler.ThirstyLevel.Burn(amount / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void Heal(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.DamageHandler.Heal(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void ApplyDamage(string amount, string damageType, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		// The type name must match a DamageInfo.DamageType member exactly, because this Enum.Parse
		// overload is case-sensitive.
		var type = (DamageInfo.DamageType)Enum.Parse(typeof(DamageInfo.DamageType), damageType);

		damage.Damage = amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime;
		damage.Type = type;

		Singleton<Player>.Instance.DamageHandler.Damage(damage);
	}

	public void Irradiate(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.RadiationHandler.Irradiate(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void Deradiate(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.RadiationHandler.Deradiate(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void Detoxicate(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.ToxicityHandler.Detoxicate(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void Toxicate(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.ToxicityHandler.AddToxicity(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void AddBleeding(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.BleedingHandler.AddBleeding(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void RemoveBleeding(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.BleedingHandler.RemoveBleeding(amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime);
	}

	public void AddEnergy(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.EnergyHandler.Energy += amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime;
	}

	public void ReduceEnergy(string amount, string updateTime)
	{
		float amountValue = float.Parse(amount, CultureInfo.InvariantCulture);

		float updateTimeNumber = float.Parse(updateTime, CultureInfo.InvariantCulture);
		Singleton<Player>.Instance.EnergyHandler.Energy -= amountValue / updateTimeNumber * TimeCounter.Instance.RealTimeDeltaTime;
	}

	/// <summary>
	/// The ratio is set directly instead of being spread over time. The second parameter exists so
	/// the count matches the time that parsing appends.
	/// </summary>
	public void SetEnergyComsumingScaler(string ratio, string updateTime)
	{
		float ratioValue = float.Parse(ratio, CultureInfo.InvariantCulture);
		
		Singleton<Player>.Instance.EnergyHandler.ConsumingRatio = ratioValue;
	}
	#endregion

	void Update()
	{
		// Finished scripts are removed before advancing, so a script that finishes this frame
		// stays in the list until the next frame.
		scripts.RemoveAll(x => x.ScriptIsFinished);

		for (int i = 0; i < scripts.Count; i++)
		{
            // An exception from one script is logged with its name and does not stop the others.
            // That script stays in the list and is advanced again next frame.
            try
            {
                scripts[i].Advance(this);
            }
            catch(Exception)
            {
                Debug.LogError("Error in script " + scripts[i].scriptName);
            }
		}
	}
}
