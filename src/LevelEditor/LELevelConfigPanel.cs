/*
 * Drives a Unity editor panel that loads one level's settings into UI controls, lets the user edit
 * them, and writes them back. Show copies values from the shared level model into each section's
 * controls, and SaveAll reads those controls back into the model. Item rows are reused child
 * objects: active rows form a prefix, and inactive rows after them are spares that are reused
 * before any new row is cloned. Collection levels change the targets section: the first target
 * slot is hidden on show and rebuilt on save from the collections section. Per-frame updates count
 * down the timers that hide delete icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
	public class LELevelConfigPanel : MonoBehaviour 
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so other editor code can reach the live panel
		/// while it exists.
		/// </summary>
		static private LELevelConfigPanel _current;
		static public LELevelConfigPanel current { get { return _current; } }

		public RectTransform commonView;
		public RectTransform targetsView;
		public RectTransform randomCollectionsView;
		public RectTransform randomColorWeightsView;
		public RectTransform elementWeightItems;
		public ScrollRect elementWeightsScroller;
		public RectTransform dropView;
		public RectTransform multipleDropView;
		public RectTransform generatorView;
		public GameObject allTargetsView;
		public GameObject allElementWeightsView;
		public LEGenerators generators;

		/// <summary>
		/// Parallel lists: entry i of _delayHideTimes is the remaining seconds before
		/// _delayHideItems[i] is deactivated. Every add and remove changes both lists together.
		/// </summary>
		private List<GameObject> _delayHideItems = new List<GameObject>();
		private List<float> _delayHideTimes = new List<float>();

		private LELevelModel _levelModel;

		private bool _isCollectionLevel;
		/// <summary>
		/// Collection counts from the grid, keyed "name_size": random-placed and steady counts,
		/// plus the level's chosen random amounts. These are only refreshed in Show when the grid
		/// has collections.
		/// </summary>
		private Dictionary<string, int> _gridRandColls;
		private Dictionary<string, int> _gridSteadyColls;
		private Dictionary<string, int> _randColls;
		private bool _hasRedCarpetTarget;
		private LELevelTarget _currTarget;
		/// <summary>
		/// Records which picker opened the all-element-weights view, such as "main" or "gen.elim",
		/// so the selection can be routed when an item is clicked.
		/// </summary>
		private string _allElemWeightsFrom;
		
		/// <summary>
		/// Number of target slots, named "Target1" to "Target3" in targetsView.
		/// </summary>
		private const int TARGET_TOTAL = 3;

		private void Awake()
		{
			// Registers the singleton before hiding, so the panel starts inactive but can still be
			// found.
			_current = this;
			Hide();
		}
		
		private void OnDestroy()
		{
			_current = null;
		}

		private void Update()
		{
			// Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
			// Each frame subtracts deltaTime; for example, 2.0 seconds at 0.5 per frame expires on
			// the fourth frame.
			for (int i = _delayHideTimes.Count - 1; i >= 0; i--)
			{
				float ticker = _delayHideTimes[i] - Time.deltaTime;
				if (ticker <= 0)
				{
					_delayHideItems[i].SetActive(false);
					_delayHideItems.RemoveAt(i);
					_delayHideTimes.RemoveAt(i);
				}
				else
				{
					_delayHideTimes[i] = ticker;
				}
			}
		}
	
		public bool HasRedCarpetTarget { get { return _hasRedCarpetTarget;	} }
		
		public void Show()
		{
			gameObject.SetActive(true);
			transform.SetAsLastSibling();

			_levelModel = LevelEditorController.levelModel;

            // Collection info must be ready before the Init calls, because InitTargets and
            // InitRandomCollections branch on it.
            _isCollectionLevel = _levelModel.grid.HasCollection();

            if (_isCollectionLevel)
            {
                _gridRandColls = _levelModel.grid.GetCollectionInfo(true, false);
                _gridSteadyColls = _levelModel.grid.GetCollectionInfo(false, true);
                _randColls = _levelModel.GetRandomCollections(_gridRandColls);
            }
            
			InitCommon			   ();
            InitTargets			   ();
            InitRandomCollections  ();
            InitRandomColorWeights ();
            InitElementWeights	   ();
            InitGenerators		   ();
            InitMutipleDrop		   ();
            // Runs last because it reads the collections view's width, which InitRandomCollections
            // has just set.
            UpdateTargetsViewPos   ();
		}
        
		public void Hide()
		{
			// Drops pending timers, so nothing queued before hiding is deactivated later.
			_delayHideItems.Clear();
			_delayHideTimes.Clear();
			gameObject.SetActive(false);
			transform.SetAsFirstSibling();
		}

		/// <summary>
		/// Shows the item now and queues it to be hidden after delay seconds. Update does the
		/// hiding.
		/// </summary>
		public void AddDelayHideItem(GameObject item, float delay = 2.0f)
		{
			item.SetActive(true);
			_delayHideItems.Add(item);
			_delayHideTimes.Add(delay);
		}

		/// <summary>
		/// Cancels a pending timer if there is one, then hides the item either way.
		/// </summary>
		public void RemoveDelayHideItem(GameObject item)
		{
			int idx = _delayHideItems.IndexOf(item);
			if (idx != -1)
			{
				_delayHideItems.RemoveAt(idx);
				_delayHideTimes.RemoveAt(idx);
			}
			item.SetActive(false);
		}

		//
		// UI Events Handlers
		//
		
		public void OnToggleTitleValueChanged(Toggle target)
		{
			bool isOn = target.isOn;
			// Expects the toggle to sit at view/Title/Toggle, so its grandparent is the section
			// view.
			RectTransform view = target.transform.parent.parent as RectTransform;
			SetViewEnabled(view, isOn);
		}

		public void OnButtonSaveClick()
		{
			string alert = SaveAll();
			if (!string.IsNullOrEmpty(alert))
			{
				// If SaveAll returns text, the panel stays open until the alert callback runs, and
				// then it hides.
				LEAlertPanel.current.Show(alert, 4, delegate(int optionType) 
					{ 
						Hide();
					});
			}
			else
			{
				Hide();
			}
		}

		public void OnButtonCloseClick()
		{
			Hide();
		}

		public void OnTargetItemClick(LELevelTarget target)
		{
			// Remembers the slot being edited. OnAllTargetItemClick copies the chosen target into
			// it, so this must run first.
			_currTarget = target;
			allTargetsView.SetActive(true);
		}
		
		public void OnAllTargetItemClick(LELevelTarget target)
		{
			allTargetsView.SetActive(false);
			_currTarget.CopyFrom(target, false);
			_currTarget = null;
			// The red carpet options depend on the targets, so they are rebuilt after any target
			// change.
			InitRedCarpet();
		}

		public void OnAllTargetsBtnCloseClick()
		{
			allTargetsView.SetActive(false);
		}

		public void OnButtonAddElemWeightClick(string from)
		{
			_allElemWeightsFrom = from;
			allElementWeightsView.SetActive(true);

			Transform items = allElementWeightsView.transform.Find("Items");
			
			// Picks which catalogue children the picker shows: the range iStart..iEnd, plus an
			// optional second range from iStart2. A negative end means "through the last child".
			// With 20 children, "gen.main" shows 0, 1 and 9 to 19. "main" shows 9 to 19. An
			// unlisted source keeps iStart 0 and shows every child.
			int iStart = 0;
			int iEnd = -1;
			int iStart2 = -1;
			int iEnd2 = -1;

			if (from == "main")
			{
				iStart = 9;
			}
			else if (from == "gen.main")
			{
				iStart = 0;
				iEnd = 1;
				iStart2 = 9;
			}
			else if (from == "gen.def")
			{
				iStart = 2;
			}
			else if (from == "gen.round")
			{
				iStart = 2;
			}
			else if (from == "gen.elim")
			{
				iStart = 15;
			}
			else if (from == "gen.preset")
			{
				iStart = 2;
			}

			if (iEnd < 0)
			{
				iEnd += items.childCount;
			}
			// A second range is only used when iStart2 is above zero, so a second range can never
			// start at child 0.
			if (iStart2 > 0 && iEnd2 < 0)
			{
				iEnd2 += items.childCount;
			}
			
			for (int i = 0, n = items.childCount; i < n; i++)
			{
				bool b = i >= iStart && i <= iEnd;
				if (!b && iStart2 > 0)
				{
					b = i >= iStart2 && i <= iEnd2;
				}
				items.GetChild(i).gameObject.SetActive(b);
			}
		}

		public void OnAllElemWeightItemClick(LEElementWeight elemWeight)
		{
			allElementWeightsView.SetActive(false);
			
			if (_allElemWeightsFrom == "main")
			{
				AddElementWeightItem(elemWeight, elementWeightItems);
				// Scrolls to the end, where AddElementWeightItem places the new row.
				elementWeightsScroller.horizontalNormalizedPosition = 1;
			}
			else if (_allElemWeightsFrom.StartsWith("gen."))
			{
				// Strips the "gen." prefix, so "gen.elim" is passed to the generators as "elim".
				string genPath = _allElemWeightsFrom.Substring(4);
				generators.OnAllElemWeightItemClick(genPath, elemWeight);
			}
			_allElemWeightsFrom = null;
		}

		public void OnAllElemWeightsBtnCloseClick()
		{
			allElementWeightsView.SetActive(false);
		}

        public void OnElemWeightItemClick(RectTransform item)
        {
            LEElementWeight ew = item.GetComponent<LEElementWeight>();
            // Base-colour jelly rows cannot be removed, so clicks on them are ignored.
            if (ew.type == ElementType.Jelly && System.Array.IndexOf(LELevelModel.COLOR_TABLE_BASE, ew.color) != -1) return;
			
			// Two-click delete: the first click shows the delete icon for 2 seconds. A second
			// click while it is still visible removes the row.
			GameObject icon = item.transform.Find("ButtonIcon/IconDel").gameObject;
			if (icon.activeSelf)
			{
				RemoveDelayHideItem(icon);
            	
            	// The row belongs to the generators' list whenever the generator view is open, and
            	// to the main list otherwise.
            	RectTransform t = elementWeightItems;
				if (generatorView.gameObject.activeSelf)
				{
					t = generators.elementWeightItems;
				}
				RemoveElementWeightItem(item, t);
			}
			else
			{
				AddDelayHideItem(icon, 2.0f);
			}

		}

		public void UpdateElementWeightsSize(RectTransform items)
		{
			// Counts up to the last active child, so inactive rows between active ones still take
			// up space. Width is 20 + n*70 - 10: 3 rows give 220, and 0 rows give 20.
			int lastActiveIndex = items.childCount;
			while (lastActiveIndex > 0 && !items.GetChild(lastActiveIndex - 1).gameObject.activeSelf)
			{
				lastActiveIndex--;
			}

			Vector2 size = items.sizeDelta;
			size.x = 20 + (lastActiveIndex > 0 ? lastActiveIndex * 70 - 10 : 0);
			items.sizeDelta = size;
		}

		public void AddElementWeightItem(LEElementWeight elemWeight, RectTransform items)
		{
			// Checks the active prefix for duplicates and stops at the first inactive row, which
			// is then reused. If every row is active, the last row is cloned as a template. This
			// relies on spare rows sitting after active ones, which RemoveElementWeightItem keeps
			// true.
			int idx = items.childCount;

			RectTransform template = null;
            for (int i = 0, n = items.childCount; i < n; i++)
            {
            	template = items.GetChild(i) as RectTransform;
           		if (template.gameObject.activeSelf)
				{
					LEElementWeight ew = template.GetComponent<LEElementWeight>();
					// An equal weight is already listed, so nothing is added.
					if (ew.Equals(elemWeight))
					{
						return;
					}
				}
				else
				{
					idx = i;
					break;
				}
            }
            
			RectTransform item = null;
			if (idx < items.childCount)
			{
				item = template;
			}
			else
			{
				item = Instantiate(template);
				item.transform.SetParent(items, false);
			}
			item.name = "Item" + idx;
			item.gameObject.SetActive(true);
			item.transform.Find("ButtonIcon/IconDel").gameObject.SetActive(false);
			
			LEElementWeight ew2 = item.GetComponent<LEElementWeight>();
			// Reset comes before CopyFrom so nothing from the row's earlier contents is kept.
			ew2.Reset();
			ew2.CopyFrom(elemWeight, false);

			UpdateElementWeightsSize(items);
		}
		
		public void RemoveElementWeightItem(RectTransform item, RectTransform items)
		{
			// Moving the row to the end keeps active rows as a contiguous prefix, which the add
			// and save code expects.
			item.SetAsLastSibling();
			item.name = "Item";
			item.gameObject.SetActive(false);

			UpdateElementWeightsSize(items);
		}

		private void SetViewEnabled(RectTransform view, bool enabled)
		{
			// A section shows its state through a title toggle and a "PanelDisabled" overlay.
			// Either child may be absent, and absent ones are skipped.
			Transform t = view.Find("Title/Toggle");
			if (t != null)
			{
				t.GetComponent<Toggle>().isOn = enabled;
			}
			t = view.Find("PanelDisabled");
			if (t != null)
			{
				t.gameObject.SetActive(!enabled);
			}
		}

		private bool IsViewEnabled(RectTransform view)
		{
			Transform t = view.Find("Title/Toggle");
			if (t != null)
			{
				return t.GetComponent<Toggle>().isOn;
			}
			// A section without a title toggle counts as always enabled.
			return true;
		}

		//
		// Common
		//
		
		private void InitCommon()
		{
			int moves = _levelModel.GetMoves();
			
			InputField inputMoves = commonView.Find("TextMoves/InputMoves").GetComponent<InputField>();
			inputMoves.text = moves.ToString();
		}
	
		private void SaveCommon()
		{
			InputField inputMoves = commonView.Find("TextMoves/InputMoves").GetComponent<InputField>();
			_levelModel.SetMoves(ParseInputTextToInt(inputMoves.text));
		}

		//
		// Functions for Targets:
		//
		
		private void InitTargets()
		{
            targetsView.gameObject.SetActive(true);
            
			// On collection levels, slot 1 is hidden and filled only on save, so editing starts at
			// slot 2.
			targetsView.Find("Target1").gameObject.SetActive(!_isCollectionLevel);

			for (int i = _isCollectionLevel ? 2 : 1; i <= TARGET_TOTAL; i++)
			{
                LELevelTarget target = targetsView.Find("Target" + i).GetComponent<LELevelTarget>();
				_levelModel.GetTarget(i, target);
				target.UpdateView();
			}
		}

		private void UpdateTargetsViewPos()
		{
			Vector3 pos = randomCollectionsView.anchoredPosition;
			if (_isCollectionLevel)
			{
				// On collection levels, targets move right by the collections width minus 60; for
				// example, 3 collection rows (360 wide) shift them 300.
				pos.x += randomCollectionsView.sizeDelta.x - 60;
			}
			targetsView.anchoredPosition = pos;
		}

		private void SaveTargets()
		{
            List<LELevelTarget> targets = new List<LELevelTarget>(TARGET_TOTAL);

			if (_isCollectionLevel)
			{
                // On collection levels, the first target is rebuilt from the collections section.
                // Its type comes from the first active collection, and its amount is the total of
                // all rows.
                LELevelTarget target = targetsView.Find("Target1").GetComponent<LELevelTarget>();
				target.Reset();
				target.type = ItemType.Collection;
				target.subtype = (int) GetCollectionTargetType();
				target.amount = GetCollectionTargetAmount();
				targets.Add(target);
			}
			
			for (int i = _isCollectionLevel ? 2 : 1; i <= TARGET_TOTAL; i++)
			{
                LELevelTarget target = targetsView.Find("Target" + i).GetComponent<LELevelTarget>();
				// Empty slots are skipped, so the saved array holds only filled targets and can be
				// shorter than TARGET_TOTAL.
				if (target.type != ItemType.Empty)
				{
					targets.Add(target);
				}
			}

			_levelModel.SetTargets(targets.ToArray());
		}

		/// <summary>
		/// Checks only the editable slots shown on screen, not the model. A subtype or color of -1
		/// matches any value.
		/// </summary>
		private bool HasTarget(ItemType type, int subtype = -1, int color = -1)
		{
			for (int i = _isCollectionLevel ? 2 : 1; i <= TARGET_TOTAL; i++)
			{
                LELevelTarget target = targetsView.Find("Target" + i).GetComponent<LELevelTarget>();
				if (type == target.type)
				{
					if (subtype == -1 || subtype == target.subtype)
					{
						if (color == -1 || color == (int)target.color)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		
		//
		// Functions for ElementWeights:
		//
		
		private void InitElementWeights()
		{
            RectTransform items = elementWeightItems;

            RectTransform template = null;

            // With no stored weights, the generated base jelly rows get weight 1000; otherwise
            // they get 0.
            int count = _levelModel.GetElementWeightCount();
			int jw = count == 0 ? 1000 : 0;

            int[] indexes = _levelModel.GetElementWeightOrderedIndexes();
            count = indexes.Length;
            for (int i = 0, n = count; i < n; i++)
            {
                if (items.childCount > i)
                {
                    template = items.GetChild(i) as RectTransform;
                }
                else
                {
                    // Clones the previous row when the container runs out of children, so at least
                    // one child must already exist.
                    template = Instantiate(template);
                    template.transform.SetParent(items, false);
                }
                template.name = "Item" + i;
                template.gameObject.SetActive(true);
				template.Find("ButtonIcon/IconDel").gameObject.SetActive(false);

                LEElementWeight ew = template.GetComponent<LEElementWeight>();
                ew.Reset();
                int idx = indexes[i];
                // An index of -1 has no stored weight, so a jelly of base colour i is created with
                // weight jw.
                if (idx != -1)
                {
                    _levelModel.GetElementWeight(idx, ew);
                }
                else
                {
                    ew.type = ElementType.Jelly;
                    ew.color = LELevelModel.COLOR_TABLE_BASE[i];
                    ew.weight = jw;
                }
                ew.UpdateView();
            }

			// Rows past the loaded count are hidden and renamed, which keeps active rows as a
			// prefix.
			for (int i = count, n = items.childCount; i < n; i++)
			{
				GameObject item = items.GetChild(i).gameObject;
				item.name = "Item";
				item.SetActive(false);
			}

			UpdateElementWeightsSize(items);
        }

        private void SaveElementWeights()
        {
            RectTransform items = elementWeightItems;
            int count = items.childCount;
            // Like UpdateElementWeightsSize, this reads up to the last active row.
            while (count > 0 && !items.GetChild(count - 1).gameObject.activeSelf)
			{
				count--;
			}

            List<LEElementWeight> ews = new List<LEElementWeight>(count);
            for (int i = 0; i < count; i++)
            {
                LEElementWeight ew = items.GetChild(i).GetComponent<LEElementWeight>();
                // Rows that are empty or have weight 0 or less are not saved, so a base jelly left
                // at 0 is dropped.
                if (ew.type != ElementType.Empty && ew.weight > 0)
                {
                    ews.Add(ew);
                }
            }

            _levelModel.SetElementWeights(ews.ToArray());
        }
        
        //
        // Functions for Generators:
        //
        
        private void InitGenerators()
        {
        	InitRedCarpet();
            
            generators.Init();
        }

        private void InitRedCarpet()
        {
        	// The red carpet section is shown only when a target of type Addition with subtype 5
        	// is in the slots.
        	_hasRedCarpetTarget = HasTarget(ItemType.Addition, 5);
        	RectTransform rcView = dropView.Find("RedCarpetView") as RectTransform;
        	rcView.gameObject.SetActive(_hasRedCarpetTarget);
	        if (_hasRedCarpetTarget)
	        {
        		InputField minColorBoxes = rcView.Find("TextMinRedCarpetOnBoard/InputMinRedCarpetOnBoard").GetComponent<InputField>();
				Toggle stopFitting = rcView.Find("ToggleContinuesRedCarpetRollsStop").GetComponent<Toggle>();
				
				int minColorBoxesValue = _levelModel.GetMinRedCarpetOnBoard();
				bool stopFittingValue = _levelModel.GetContinuesRedCarpetRollsStop();

				minColorBoxes.text = minColorBoxesValue.ToString();
				stopFitting.isOn = stopFittingValue;
        	}
        }
        
        private void SaveGenerators()
        {
            generators.Save();
            
            SaveRedCarpet();
        }

        private void SaveRedCarpet()
        {
        	// Rechecks the slots at save time, because targets may have changed since the section
        	// was built.
        	_hasRedCarpetTarget = HasTarget(ItemType.Addition, 5);
        	if (_hasRedCarpetTarget)
        	{
        		RectTransform rcView = dropView.Find("RedCarpetView") as RectTransform;
        		InputField minColorBoxes = rcView.Find("TextMinRedCarpetOnBoard/InputMinRedCarpetOnBoard").GetComponent<InputField>();
				Toggle stopFitting = rcView.Find("ToggleContinuesRedCarpetRollsStop").GetComponent<Toggle>();
				
				_levelModel.SetMinRedCarpetOnBoard(ParseInputTextToInt(minColorBoxes.text));
				_levelModel.SetContinuesRedCarpetRollsStop(stopFitting.isOn);
        	}
        	else
        	{
        		// Without that target, any stored red carpet settings are removed instead of kept.
        		_levelModel.RemoveRedCarpetSettings();
			}
        }
        
		private void InitMutipleDrop()
		{
			InputField inputStartMove = multipleDropView.Find("TextStartMove/InputStartMove").GetComponent<InputField>();
			InputField inputMinMove = multipleDropView.Find("TextMinMove/InputMinMove").GetComponent<InputField>();
			InputField inputMaxMove = multipleDropView.Find("TextMaxMove/InputMaxMove").GetComponent<InputField>();
			InputField inputMaxDropPerRound = multipleDropView.Find("TextMaxDropPerRound/InputMaxDropPerRound").GetComponent<InputField>();

			bool enabled = _levelModel.IsMultipleDropEnabled();
			if (enabled)
			{
				int[] intiCounts = _levelModel.GetMultiDropInitCounts();
				int minInterval = _levelModel.GetMultiDropMinInterval();
				int maxInterval = _levelModel.GetMultiDropMaxInterval();
				int maxSpawnPerRound = _levelModel.GetMultiDropMaxSpawnPerRound();

				// Start moves are shown as a comma list, such as "3,8,12". A null list gives an
				// empty field.
				inputStartMove.text = intiCounts != null ? string.Join(",", System.Array.ConvertAll(intiCounts, System.Convert.ToString)) : "";
				inputMinMove.text = minInterval.ToString();
				inputMaxMove.text = maxInterval.ToString();
				inputMaxDropPerRound.text = maxSpawnPerRound.ToString();
			}
			else
			{
				// When the section is disabled, the fields are filled with defaults, ready for the
				// section to be switched on.
				inputStartMove.text = "0";
				inputMinMove.text = "0";
				inputMaxMove.text = "0";
				inputMaxDropPerRound.text = "50";
			}

			SetViewEnabled(multipleDropView, enabled);
		}

		/// <summary>
		/// Writes the enabled flag in any case, but writes the values only while the section is on.
		/// </summary>
		private void SaveMutipleDrop()
		{
			bool enabled = IsViewEnabled(multipleDropView);
			_levelModel.SetMultipleDropEnabled(enabled);

			if (enabled)
			{
				InputField inputStartMove = multipleDropView.Find("TextStartMove/InputStartMove").GetComponent<InputField>();
				InputField inputMinMove = multipleDropView.Find("TextMinMove/InputMinMove").GetComponent<InputField>();
				InputField inputMaxMove = multipleDropView.Find("TextMaxMove/InputMaxMove").GetComponent<InputField>();
				InputField inputMaxDropPerRound = multipleDropView.Find("TextMaxDropPerRound/InputMaxDropPerRound").GetComponent<InputField>();
	
				if (string.IsNullOrEmpty(inputStartMove.text))
				{
					// An empty field saves no list, rather than a list holding one 0.
					_levelModel.SetMultiDropInitCount(null);
				}
				else
				{
					// Each comma-separated part goes through ParseInputTextToInt. A non-numeric or
					// empty part, such as in "3,,8", falls back to 0.
					_levelModel.SetMultiDropInitCount(System.Array.ConvertAll(inputStartMove.text.Split(','), s => ParseInputTextToInt(s)));
				}
				_levelModel.SetMultiDropMinInterval(ParseInputTextToInt(inputMinMove.text));
				_levelModel.SetMultiDropMaxInterval(ParseInputTextToInt(inputMaxMove.text));
				_levelModel.SetMultiDropMaxSpawnPerRound(ParseInputTextToInt(inputMaxDropPerRound.text));
			}
		}
		
        private void InitRandomCollections()
        {
			if (!_isCollectionLevel)
			{
				randomCollectionsView.gameObject.SetActive(false);
			}
			else
			{
				randomCollectionsView.gameObject.SetActive(true);
                // The set merges the keys of random and steady collections, so a key present in
                // both gets one row.
                HashSet<string> cnts = new HashSet<string>();

                if (_randColls != null && _randColls.Count > 0)
                {
					foreach (KeyValuePair<string, int> kv in _randColls)
					{
                        cnts.Add(kv.Key);
					}
                }
                
                if (_gridSteadyColls != null && _gridSteadyColls.Count > 0)
                {
					foreach (KeyValuePair<string, int> kv in _gridSteadyColls)
					{
                        cnts.Add(kv.Key);
					}
				}

                RectTransform items = randomCollectionsView;

                RectTransform template = null;
                int i = 0;
				
                foreach (string cnt in cnts)
                {
                    if (items.childCount > i)
                    {
                        template = items.GetChild(i) as RectTransform;
                    }
                    else
                    {
                        template = Instantiate(template);
                        template.transform.SetParent(items, false);
                    }
                    template.name = "Item" + i;
                    template.gameObject.SetActive(true);

					Image icon = template.Find("Icon").GetComponent<Image>();
					Text textName = template.Find("TextName").GetComponent<Text>();
					Text textSize = template.Find("TextSize").GetComponent<Text>();
					InputField inputNum = template.Find("InputNum").GetComponent<InputField>();
					Text textTotalNum = template.Find("TextTotalNum").GetComponent<Text>();

					// Keys have the form "name_size" and are split at the first underscore:
					// "Box_2" shows name "Box" and size "2".
					int idx = cnt.IndexOf('_');
					string name = cnt.Substring(0, idx);
					
					icon.sprite = LEAssets.current.GetSprite(name);
					textName.text = name;
                    textSize.text = cnt.Substring(idx + 1);
                    
                    int amount = 0;
                    if (_randColls != null) _randColls.TryGetValue(cnt, out amount);
					int amountTotal = 0;
					if (_gridRandColls != null) _gridRandColls.TryGetValue(cnt, out amountTotal);
					int amountSteady = 0;
					if (_gridSteadyColls != null) _gridSteadyColls.TryGetValue(cnt, out amountSteady);
					
					inputNum.text = amount.ToString();
					// Shows the grid's random total and steady count as "/total+steady", for
					// example "/12+3". GetCollectionTargetAmount later parses the part after '+'.
					textTotalNum.text = "/" + amountTotal + "+" + amountSteady;
					
					i++;
                }

				for (int n = i, m = items.childCount; n < m; n++)
				{
					GameObject item = items.GetChild(n).gameObject;
					item.name = "Item";
					item.SetActive(false);
				}
				
                Vector2 size = items.sizeDelta;
                // Each collection row is 120 wide.
                size.x = i * 120;
                items.sizeDelta = size;
			}
        }

        private void SaveRandomCollections()
        {
			// Without random collections there is nothing to save. Only keys already in _randColls
			// are updated.
			if (_randColls == null) return;

            RectTransform items = randomCollectionsView;
            for (int i = 0, n = items.childCount; i < n; i++)
            {
                RectTransform template = items.GetChild(i) as RectTransform;
                if (template.gameObject.activeSelf)
                {
                    GetRandCollectionAmount(template, _randColls);
                }
                else
                {
                    // Spare rows come after active ones, so the first inactive row ends the scan.
                    break;
                }
            }
            
            _levelModel.SetRandomCollections(_randColls);
        }

        /// <summary>
        /// Rebuilds the key from the row's name and size texts, then clamps the typed amount to the
        /// range 0 to the grid's random total. With a total of 12, "15" gives 12, "-4" gives 0, and
        /// unparseable text gives 0.
        /// </summary>
        private int GetRandCollectionAmount(RectTransform item, Dictionary<string, int> randColls = null)
        {
			Text textName = item.Find("TextName").GetComponent<Text>();
			Text textSize = item.Find("TextSize").GetComponent<Text>();
			InputField inputNum = item.Find("InputNum").GetComponent<InputField>();

			string colKey = textName.text + "_" + textSize.text;
			int amountMax = 0;
			_gridRandColls.TryGetValue(colKey, out amountMax);
			
			int amount = ParseInputTextToInt(inputNum.text);
			amount = Mathf.Min(Mathf.Max(0, amount), amountMax);
			// The dictionary is only written when given and already holding the key.
			// GetCollectionTargetAmount passes none and only reads the value.
			if (randColls != null && randColls.ContainsKey(colKey))
			{
				randColls[colKey] = amount;
			}
			return amount;
		}
		
		private int GetCollectionTargetAmount()
		{
			int amount = 0;
            RectTransform items = randomCollectionsView;
            for (int i = 0, n = items.childCount; i < n; i++)
            {
                RectTransform template = items.GetChild(i) as RectTransform;
                if (template.gameObject.activeSelf)
                {
					// The target amount adds each row's clamped random amount to its steady count:
					// input 5 with "/12+3" gives 8.
					amount += GetRandCollectionAmount(template);
					
					Text textTotalNum = template.Find("TextTotalNum").GetComponent<Text>();
					string str = textTotalNum.text;
					amount += int.Parse(str.Substring(str.LastIndexOf('+') + 1));
                }
                else
                {
                    break;
                }
            }
            return amount;
		}

		private CollectionType GetCollectionTargetType()
		{
			CollectionType type = CollectionType.None;
            RectTransform items = randomCollectionsView;
            for (int i = 0, n = items.childCount; i < n; i++)
            {
                RectTransform template = items.GetChild(i) as RectTransform;
                if (template.gameObject.activeSelf)
                {
                	Text textName = template.Find("TextName").GetComponent<Text>();
					string colKey = textName.text;
					// The first active row's name is parsed into CollectionType; with no active
					// row, the result stays None.
					type = DataUtil.ParseEnum<CollectionType>(colKey);
                    break;
                }
            }
            return type;
		}

		private void InitRandomColorWeights()
		{
			bool enabled = _levelModel.IsRandomColorWeightsEnabled();
			Dictionary<string, int> weights = new Dictionary<string, int>();

			if (enabled)
			{
				// Lists the COLOR_TABLE colours first, with missing ones set to 0. Matched keys
				// are removed from dict, so the loop after this appends only the colours
				// COLOR_TABLE lacks.
				Dictionary<string, int> dict = _levelModel.GetRandomColorWeights();
				for (int i = 0, n = LELevelModel.COLOR_TABLE.Length; i < n; i++)
				{
					string name = LELevelModel.COLOR_TABLE[i].ToString();
					if (dict.ContainsKey(name))
					{
						weights.Add(name, dict[name]);
						dict.Remove(name);
					}
					else
					{
						weights.Add(name, 0);
					}
				}
				foreach (KeyValuePair<string, int> kv in dict)
				{
					weights.Add(kv.Key, kv.Value);
				}
			}
			else
			{
				// When the section is disabled, every table colour is shown with weight 1000.
				for (int i = 0, n = LELevelModel.COLOR_TABLE.Length; i < n; i++)
				{
					string name = LELevelModel.COLOR_TABLE[i].ToString();
					weights.Add(name, 1000);
				}
			}

            RectTransform items = randomColorWeightsView.Find("ElementWeights/Scroll View/Viewport/Items") as RectTransform;

            RectTransform template = null;
            int j = 0;
            foreach (KeyValuePair<string, int> kv in weights)
            {
                if (items.childCount > j)
                {
                    template = items.GetChild(j) as RectTransform;
                }
                else
                {
                    template = Instantiate(template);
                    template.transform.SetParent(items, false);
                }
                template.name = "Item" + j;
                template.gameObject.SetActive(true);
				
				Image icon = template.Find("ButtonIcon/Icon").GetComponent<Image>();
				GameObject iconDel = template.Find("ButtonIcon/IconDel").gameObject;
				Text textColor = template.Find("TextColor").GetComponent<Text>();
				InputField inputNum = template.Find("InputNum").GetComponent<InputField>();

				string colorName = kv.Key;
                icon.sprite = LEAssets.current.GetSprite("Jelly_" + colorName + "_1");
                iconDel.SetActive(false);
				textColor.text = colorName;
				inputNum.text = kv.Value.ToString();
                    
				j++;
            }
			
			for (int i = j, n = items.childCount; i < n; i++)
			{
				GameObject item = items.GetChild(i).gameObject;
				item.name = "Item";
				item.SetActive(false);
			}
			
            Vector2 size = items.sizeDelta;
            // Uses the same width rule as UpdateElementWeightsSize: 20 + n*70 - 10.
            size.x = 20 + (j > 0 ? j * 70 - 10 : 0);
            items.sizeDelta = size;

            SetViewEnabled(randomColorWeightsView, enabled);
		}

		private void SaveRandomColorWeights()
		{
			bool enabled = IsViewEnabled(randomColorWeightsView);
			_levelModel.SetRandomColorWeightsEnabled(enabled);
			if (enabled)
			{
                RectTransform items = randomColorWeightsView.Find("ElementWeights/Scroll View/Viewport/Items") as RectTransform;
                int count = items.childCount;
                // Reads only up to the last active row, matching how rows were laid out.
                while (count > 0 && !items.GetChild(count - 1).gameObject.activeSelf)
                {
                    count--;
                }

                Dictionary<string, int> weights = new Dictionary<string, int>(count);
                for (int i = 0; i < count; i++)
                {
                    Transform item = items.GetChild(i);
					Text textColor = item.Find("TextColor").GetComponent<Text>();
					InputField inputNum = item.Find("InputNum").GetComponent<InputField>();
					
					weights.Add(textColor.text, ParseInputTextToInt(inputNum.text));
				}
				_levelModel.SetRandomColorWeights(weights);
			}
		}
		
		//
		// Common Save:
		//

		private string SaveAll()
		{
			// Each Save step reads its own section's controls and writes them into the shared
			// model.
			SaveCommon();
			SaveTargets();
			SaveGenerators();
			SaveElementWeights();
			SaveMutipleDrop();
            SaveRandomCollections();
            SaveRandomColorWeights();

			List<string> alert = new List<string>();
			if (alert.Count > 0)
			{
				return string.Join("\n", alert.ToArray());
			}
			return null;
		}

		/// <summary>
		/// Returns def for any text that int.TryParse rejects: "12" gives 12, while "" and "12a"
		/// give 0.
		/// </summary>
		private int ParseInputTextToInt(string text, int def = 0)
		{
			int value = 0;
			if (int.TryParse(text, out value))
			{
				return value;
			}
			return def;
		}
	}
}
