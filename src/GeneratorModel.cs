/*
 * Produces new elements for a generator cell from configured weights. GeneratorModel copies its
 * config into GenerateElementModel entries. GenerateElement applies the loop timing, picks an
 * entry by type weight and a color by that entry's color weights, and builds an ElementModel.
 * AverageJellyColor and AddExtraCorlor rewrite those weights in place. LevelGenerateWeightModel
 * separately holds level-wide color weights, with defaults wherever the config lacks them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class GeneratorModel {

	public int generatorId = -1;
	
	public int loopRound;

	public int loopStart;

	/// <summary>
	/// Together with _loopCreatedStep, this lets only the first GenerateElement call on a matching
	/// step produce an element.
	/// </summary>
	private bool loopRoundCreatedOnRound;

	private int _loopCreatedStep = -1;

	public static int[] DefaultColorWeight;

	private int _lastColorIndex = -1;

	/// <summary>
	/// Cap for GenRandomColor. A draw made once curRecursion exceeds it is always accepted, so at
	/// most five draws are made in total.
	/// </summary>
	private int MAX_RECURSION = 3;
	

	public List<GenerateElementModel> elementModels;

	public GeneratorConfig conf;

	public GeneratorModel() {
		this.generatorId = -1;
		this.loopRound = 0;
		this.loopStart = 0;
		this.loopRoundCreatedOnRound = false;
	}

	public GeneratorModel(GeneratorConfig conf) {
		this.conf = conf;
		this.generatorId = conf.generatorId;
		this.loopRound = conf.loopRound;
		this.loopStart = conf.loopStart;
		this.loopRoundCreatedOnRound = false;
		elementModels = new List<GenerateElementModel>();
		// With no element list in the config, elementModels stays empty and GenerateElement
		// returns null through the zero-weight check.
		if (conf.elements != null) {
			elementModels = new List<GenerateElementModel>();
			for (int i = 0; i < conf.elements.Length; i++) {
				elementModels.Add(new GenerateElementModel(conf.elements[i]));
			}
		}
	}

	/// <summary>
	/// Turns every entry that isn't a jelly into one with subType 0 and weight 1000; an existing
	/// jelly entry keeps its weight and subType. Colors are then flattened: each index below
	/// ElementColor.Random that had a nonzero weight becomes 1000 and all others become 0, so the
	/// allowed colors become equally likely.
	/// </summary>
	public void AverageJellyColor(){
		for (int i = 0; i < elementModels.Count; i++) {
			GenerateElementModel genEleModel = elementModels[i];
			if(genEleModel.type != ElementType.Jelly){
				genEleModel.type = ElementType.Jelly;
				genEleModel.subType = 0;
				genEleModel.weight = 1000;
			}

			int[] colorWeights = genEleModel.colorWeights;
			for(int j=0; j<colorWeights.Length; ++j){
				if(colorWeights[j] != 0 && j < (int)ElementColor.Random){
					colorWeights[j] = 1000;
				}else{
					colorWeights[j] = 0;
				}
			}
		}
	}

	/// <summary>
	/// For each entry, enables the first zero-weight color below ElementColor.Random with weight
	/// 1000. Only one color is added per entry, and none when every such color is already enabled.
	/// </summary>
	public void AddExtraCorlor(){
		for (int i = 0; i < elementModels.Count; i++) {
			GenerateElementModel genEleModel = elementModels[i];
			int[] colorWeights = genEleModel.colorWeights;
			for(int j=0; j<colorWeights.Length; ++j){
				if(j < (int)ElementColor.Random && colorWeights[j] == 0){
					colorWeights[j] = 1000;
					break;
				}
			}
		}
	}

	public bool isGift(){
		return conf.isGift;
	}

	public ElementModel GenerateElement() {

		bool loopCd = false;

		// Example: loopStart 2 and loopRound 3 give output only on steps 2, 5, 8 and so on. Any
		// other step returns null and clears the flag.
		if (loopRound > 0) {
			loopCd = true;
			int curRound = Engine.Instance.round.step;
			if (curRound >= loopStart && (curRound - loopStart) % loopRound == 0) {
				// A second call on the same matching step finds the flag set with the same step,
				// so it stays blocked.
				if (!loopRoundCreatedOnRound || _loopCreatedStep != curRound) {
					loopCd = false;
				}
				loopRoundCreatedOnRound = true;
				_loopCreatedStep = curRound;
			} else {
				loopRoundCreatedOnRound = false;
			}
		}

		if (loopCd) {
			return null;
		}
		//根据AI的配置修改权重

		bool zeroFlag = true;	//判断创建池是否可用-防止除0

		// Types rejected by the CanGenerateType check get weight 0 here, so RandomByWeight cannot
		// pick them.
		int[] weightList1 = new int[elementModels.Count];
		for (int i = 0; i < elementModels.Count; i++) {
			if(QuabeRex.Singleton<AI>.Instance.CanGenerateType(elementModels[i].type)){
				weightList1[i] = elementModels[i].weight;
				if(weightList1[i] != 0){
					zeroFlag = false;
				}
			}else{
				weightList1[i] = 0;
			}
		}
		
		//如果元素池是空的话，返回null
		if(zeroFlag){
			return null;
		}

		int index1 = QuabeRex.Utils.MathUtil.RandomByWeight(weightList1);
		ElementType type = elementModels[index1].type;

		// The color weights are copied, so the array handed to CanGenerateMusic is not the entry's
		// configured one.
		int[] weightList2 = elementModels[index1].colorWeights;
		int len = weightList2.Length;
		int[] weight3 = new int[len];
		for(int i=0; i<len; ++i){
			weight3[i] = weightList2[i];
		}
		if(type == ElementType.MusicNote){
			QuabeRex.Singleton<AI>.Instance.CanGenerateMusic(weight3);
		}

		// Passing the previous pick makes an immediate repeat of the same color less likely, but
		// not impossible.
		int index2 = GenRandomColor(weight3, _lastColorIndex);
		_lastColorIndex = index2;
		
		// Weight index 0 is the first real color, so the index is shifted by one into the enum.
		ElementColor color = (ElementColor)(index2+1);

		ElementConfig config = new ElementConfig();

		config.type = type;
		config.color = color;

		config.subType = elementModels[index1].subType;

		if (config.type == ElementType.Bomb && config.subType == (int)BombType.MusicRange) {
			config.hp = 2;
		}
		
		if (config.type == ElementType.FireWork) {
			config.hp = 2;
		}
		
		QuabeRex.Singleton<AI>.Instance.RecodeCreate(config.type, Engine.Instance.round.step);

		return new ElementModel(config);
	}

	public ElementModel GenerateCommonElement(ElementColor color)
	{
		// 目前固定成果冻
		ElementConfig config = new ElementConfig {
			type = ElementType.Jelly,
			color = color,
		};

		return new ElementModel(config);
	}

	/// <summary>
	/// Redraws while the forbidden index comes up. A draw equal to it is still kept when
	/// Random.Range(-10, 10), which yields -10 to 9, returns 6 to 9 (a 4-in-20 chance), or once the
	/// recursion count passes MAX_RECURSION.
	/// </summary>
	int GenRandomColor(int[] colorWeightList, int forbidNum, int curRecursion = 0){
		int	index = QuabeRex.Utils.MathUtil.RandomByWeight(colorWeightList);
		if(index != forbidNum || UnityEngine.Random.Range(-10,10) > 5 || curRecursion > MAX_RECURSION){
			return index;
		}

		return GenRandomColor(colorWeightList, forbidNum, ++curRecursion);
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound. The cast value therefore runs from 1 to the
	/// number of ElementColor names minus 1 and is never 0.
	/// </summary>
	public static ElementModel GenerateDefaultElement() {
		int enumLen = Enum.GetNames(typeof(ElementColor)).Length;
		ElementColor randomColor = (ElementColor)UnityEngine.Random.Range(1, enumLen);
		return ElementModel.CreateJelly(randomColor);
	}
}

public class GenerateElementModel {

	public ElementType type;

	public int subType;

	public int weight;

	public bool useCustom;

	public int[] colorWeights;

	public GenerateElementModel(GeneratorElementConfig conf) {
		this.type = conf.type;
		this.subType = conf.subType;
		this.weight = conf.weight;
		this.useCustom = conf.useCustom;
		// When the config has no color weights, the array stays null.
		if (conf.colorWeights != null) {
			this.colorWeights = new int[conf.colorWeights.Length];
			for (int i = 0; i < conf.colorWeights.Length; i++) {
				colorWeights[i] = conf.colorWeights[i];
			}
		}
	}

	//用于动态创建
	public GenerateElementModel(){
		this.type = ElementType.Jelly;
		this.weight = 1;
		this.useCustom = false;
		int length = Enum.GetNames(typeof(ElementColor)).Length;
		//0为无颜色，而颜色权重为6维向量
		this.colorWeights = new int[length - 1];
		for(int i = 0; i < (length - 1); i++){
			colorWeights[i] = 0;
		}
	}
}


//用于level动态生成系统
public class LevelGenerateWeightModel{

	//level动态生成的
	//颜色权重配置
	public int[] levelColorWeight;

	//动态创建类型（果冻、生成器等）
	public List<GenerateTypeConfig> genTypeConfs;

	public LevelGenerateWeightModel(LevelGenerateWeightConfig conf){
		//无论什么情况，保证至少有以下原子对象可用
		Init(true);

		// Config values overwrite the defaults index by index, so conf.levelColorWeight may hold
		// at most as many entries as the default array. Type configs are appended to the list that
		// Init emptied.
		if(conf != null){
			if(conf.levelColorWeight != null){
				for(int i=0; i<conf.levelColorWeight.Count; ++i){
					levelColorWeight[i] = conf.levelColorWeight[i];
				}
			}

			if(conf.genTypeConfs != null){
				for(int i=0; i<conf.genTypeConfs.Count; ++i){
					genTypeConfs.Add(conf.genTypeConfs[i]);
				}
			}
		}
	}
	
	//如果没有配置则，使用默认值
	public void Init(bool reset = false){

		// Reset drops both fields so the defaults below are rebuilt. Without it, Init only fills
		// what is still null.
		if (reset) {
			genTypeConfs = null;
			levelColorWeight = null;
		}

		if(levelColorWeight == null){
			int length = Enum.GetNames(typeof(ElementColor)).Length;
			//0为无颜色，而颜色权重为6维向量
			levelColorWeight = new int[length - 1];
			for(int i = 0; i < (length - 1); i++){
				levelColorWeight[i] = 1000;
			}
		}
		
		if(genTypeConfs == null){
			genTypeConfs = new List<GenerateTypeConfig>();
		}
	}
	
	public ElementColor CreateRandomColor(){
		ElementColor color = ElementColor.None;
		// Draws an index by levelColorWeight and shifts it by one into ElementColor. The log fires
		// only when the shifted result equals None.
		int index = QuabeRex.Utils.MathUtil.RandomByWeight(levelColorWeight);
		color = (ElementColor)index + 1;
		if (color == ElementColor.None) {
			MTDebug.LogError("LevelGenerateWeightModel: CreateRandomColor");
		}
		return color;
	}
}
