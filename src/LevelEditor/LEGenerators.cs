/*
 * Edits a level's list of generators through a Unity UI panel. Init loads the level model's
 * generators into _models and builds one row for each. Clicking a row opens generatorView for that
 * model, and the save button copies the view back into the model before Save writes the whole list
 * to the level model. While a generator is open, the pooled children of the five item containers
 * (element weights, default, preset queue, round, elim) hold the working state, and only
 * SaveCurrGenerator writes it into _currModel. Each container keeps its active items as a prefix
 * of its children, reuses inactive children before cloning, and parks removed items inactive at
 * the end.
 */
using QuabeRex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219			// WARN
#pragma warning disable 0168			// WARN

namespace LevelEditor
{

    /// <summary>
    /// Drives the generator section of the level config panel. It calls LELevelConfigPanel.current
    /// for delete icons with a delayed hide, for element weight items and for weight list sizing,
    /// and it calls LevelEditorController.levelModel to load and store the generators.
    /// </summary>
    public class LEGenerators : MonoBehaviour
    {
        /// <summary>
        /// Scroller and content container for the generator rows; the sibling index of each row is
        /// its index in _models, and the add, remove and rebuild paths keep the two aligned.
        /// </summary>
        public ScrollRect generatorScroller;
        public RectTransform generatorItems;
        /// <summary>
        /// Detail view shown while a generator is open; ShowGenerator fills it and
        /// OnButtonCloseGeneratorClick hides it.
        /// </summary>
        public GameObject generatorView;
        /// <summary>
        /// Each section from here on comes as a view, which holds the title text and any extra
        /// controls, plus a container of pooled item children and the scroller around it.
        /// </summary>
        public RectTransform elementWeightsView;
        public RectTransform elementWeightItems;
        public ScrollRect elementWeightsScroller;
        public RectTransform defaultView;
        public RectTransform defaultItems;
        public ScrollRect defaultScroller;
        public RectTransform presetQueueView;
        public RectTransform presetQueueItems;
        public ScrollRect presetQueueScroller;
        public RectTransform roundView;
        public RectTransform roundItems;
        public ScrollRect roundScroller;
        public RectTransform elimView;
        public RectTransform elimItems;
        public ScrollRect elimScroller;

        /// <summary>
        /// Working list of generators; adds and removals change only this list until Save hands it
        /// to the level model.
        /// </summary>
        private List<LEGeneratorModel> _models;
        /// <summary>
        /// Generator shown in generatorView, or null when the view is closed; SaveCurrGenerator and
        /// the Update*View methods dereference it, so they must only run while a generator is open.
        /// </summary>
        private LEGeneratorModel _currModel;



        ///==============================================================================================================
        ///Init
        public void Init()
        {
            // Rebuilds the list and rows from the level model and closes any open generator; a
            // null array from GetGenerators becomes an empty list, so later code can rely on
            // _models.Count.
            LELevelModel level = LevelEditorController.levelModel;
            LEGeneratorModel[] generators = level.GetGenerators();
            if(generators != null)
            {
                _models = new List<LEGeneratorModel>(generators);
            }
            else
            {
                _models = new List<LEGeneratorModel>();
            }
            _currModel = null;

            UpdateGeneratorItems();
        }


        /// <summary>
        /// The array is built from _models at call time; edits still pending in an open
        /// generatorView are left out, because only OnButtonSaveGeneratorClick copies the view into
        /// _currModel.
        /// </summary>
        public void Save()
        {
            LevelEditorController.levelModel.SetGenerators(_models.ToArray());
        }



        ///==============================================================================================================
        ///Generator Buttons
        public void OnGeneratorItemClick(RectTransform target)       //target: GenItem_0
        {
            // The row's position among its siblings is its index in _models, which is why rows and
            // models are always added and removed together.
            int index = target.GetSiblingIndex();
            ShowGenerator(index);
        }

        public void OnButtonRemoveGeneratorClick(RectTransform target)
        {
            // The first generator can't be removed.
            if (target.GetSiblingIndex() == 0)
            {
                return;
            }

            GameObject icon = target.Find("ButtonIcon/IconDel").gameObject;
            // Removal takes two clicks: while the delete icon is inactive, the click passes it to
            // AddDelayHideItem with 2 seconds, and only a click made while the icon is active
            // removes the generator.
            if (icon.activeSelf)
            {
                LELevelConfigPanel.current.RemoveDelayHideItem(icon);

                int index = target.GetSiblingIndex();
                // Model and row go together: moving the row to the end shifts the later rows down
                // by one, as RemoveAt does to the list, so row i still shows _models[i]. Example:
                // removing row 1 of 4 leaves models 0, 2 and 3 on rows 0 to 2, with the old row
                // parked inactive at index 3.
                _models.RemoveAt(index);

                target.SetAsLastSibling();
                // The parked row gets the plain pool name; UpdateGeneratorItem renames it when it
                // is used again.
                target.name = "GenItem";
                target.gameObject.SetActive(false);

                UpdateGeneratorItemsSize();
            }
            else
            {
                LELevelConfigPanel.current.AddDelayHideItem(icon, 2f);
            }
        }

        /// <summary>
        /// The new id is one more than the last model's id, not the count, so ids are never reused
        /// after a removal at the end. When _models is empty, as for a level loaded without
        /// generators, the new id is the count, which is 0.
        /// </summary>
        public void OnButtonAddGeneratorClick()
        {
            // Example: ids 0, 1 and 4 give a new id of 5.
            int index = _models.Count;
            int id = (index > 0) ? _models[index - 1].id + 1 : index;
            _models.Add(new LEGeneratorModel(id));
            // index is the old count, which is the new model's position, so the new row goes right
            // after the last active one.
            AddGeneratorItem(index);

            ShowGenerator(index);
            LELevelConfigPanel.current.OnButtonAddElemWeightClick("gen.main");
        }

        public void OnButtonSaveGeneratorClick()
        {
            // The view is copied into the model before the row is refreshed, so the row's info
            // text reads the new data; IndexOf finds the row because the row order follows
            // _models.
            SaveCurrGenerator();
            RectTransform item = generatorItems.GetChild(_models.IndexOf(_currModel)) as RectTransform;
            UpdateGeneratorItem(item);

            // Closing clears _currModel, so it has to come after the row lookup.
            OnButtonCloseGeneratorClick();
        }

        public void OnButtonCloseGeneratorClick()
        {
            _currModel = null;
            generatorView.SetActive(false);
        }



        ///==============================================================================================================
        ///Element Weights
        public void OnAllElemWeightItemClick(string from, LEElementWeight elemWeight)
        {
            // from names the list the clicked palette item was picked for. "main" edits the
            // generator's element weights, and the other keys add one element to the matching
            // section. An unknown key does nothing.
            if(from == "main")
            {
                // In the main palette, the first item means use the level's main drop (hide all
                // weights and show TextUseMain), the second toggles the block of base colored
                // jellies, and any other item adds that single element.
                int index = elemWeight.transform.GetSiblingIndex();
                if (index == 0)
                {
                    ClearElemWeightItems();
                    // The active state of TextUseMain is the flag SaveCurrGenerator reads to set
                    // elemWeightsEnabled to false; the hidden weights are then trimmed away on
                    // save.
                    elementWeightsView.Find("TextUseMain").gameObject.SetActive(true);
                }
                else
                {
                    if (index == 1)
                    {
                        AddColoredElemWeightItems();
                    }
                    else
                    {
                        LELevelConfigPanel.current.AddElementWeightItem(elemWeight, elementWeightItems);
                        // Scrolls to the right end, where the new item was appended.
                        elementWeightsScroller.horizontalNormalizedPosition = 1f;
                    }
                    UpdateElemWeightsTitleCount();

                    // Any explicit weight turns the use-main state off again.
                    elementWeightsView.Find("TextUseMain").gameObject.SetActive(false);
                }
            }
            else if (from == "def")
            {
                AddDefaultElement(elemWeight);
            }
            else if(from == "round")
            {
                AddRoundElement(elemWeight);
            }
            else if(from == "elim")
            {
                AddElimElement(elemWeight);
            }
            else if(from == "preset")
            {
                AddPresetQueueElement(elemWeight);
            }
        }


        public void OnBtnCopyMainDropClick()
        {
            // Passing true keeps this generator's own weights that match no main entry.
            CopyMainDropElemWeightItems(true);
        }
        
        public void OnElemWeightItemClick(RectTransform item)
        {
            // The panel handles the item click itself; the title count is then recounted from the
            // container's active items.
            LELevelConfigPanel.current.OnElemWeightItemClick(item);
            UpdateElemWeightsTitleCount();
        }



        ///==============================================================================================================
        ///Default Element 
        public void OnGenElemItemClick(RectTransform item)
        {
            GameObject icon = item.Find("ButtonElement/IconDel").gameObject;
            // Same two-click removal as the generator rows; the container the item sits in decides
            // which section loses it.
            if (icon.activeSelf)
            {
                LELevelConfigPanel.current.RemoveDelayHideItem(icon);

                RectTransform itemParent = item.parent as RectTransform;
                if (itemParent == defaultItems)
                {
                    RemoveDefaultElement(item);
                }
                else if(itemParent == roundItems)
                {
                    RemoveRoundElement(item);
                }
                else if(itemParent == elimItems)
                {
                    RemoveElimElement(item);
                }
                else if(itemParent == presetQueueItems)
                {
                    RemovePresetQueueElement(item);
                }
            }
            else
            {
                LELevelConfigPanel.current.AddDelayHideItem(icon, 2f);
            }
        }

        /// <summary>
        /// Appends one element to the default section. It reuses the first inactive child after the
        /// active prefix, or clones the last child when all are active, so the container needs at
        /// least one child to clone from.
        /// </summary>
        private void AddDefaultElement(LEElementWeight elem)
        {
            //Find position to add
            int index = 0;
            // Scans from the end for the last active child; index is one past it, or 0 if none is
            // active. Example: children active, active, active, inactive, inactive give index 3.
            for (int i = defaultItems.childCount - 1; i >= 0; --i)
            {
                if (defaultItems.GetChild(i).gameObject.activeSelf)
                {
                    index = i + 1;
                    break;
                }
            }

            //Find or create target
            LEGenDefaultElem target = null;
            // By the prefix rule, the child at index is inactive and can be reused.
            if (index < defaultItems.childCount)
            {
                target = defaultItems.GetChild(index).GetComponent<LEGenDefaultElem>();
            }
            else
            {
                target = defaultItems.GetChild(index - 1).GetComponent<LEGenDefaultElem>();
                // Clones the last child and appends it at the end; the data it carries is reset
                // below.
                target = GameObject.Instantiate<LEGenDefaultElem>(target);
                target.transform.SetParent(defaultItems, false);
            }

            //Add model & Update view
            target.name = "Item" + index;
            target.gameObject.SetActive(true);

            // Reset clears whatever a reused or cloned model still holds before the picked
            // element's type, subtype, color and hp are copied in.
            target.model.Reset();
            target.model.type = elem.type;
            target.model.subtype = elem.subType;
            target.model.color = elem.color;
            target.model.hp = elem.hp;

            target.UpdateView();

            UpdateDefaultItemsSize();
            // Scrolls to the bottom, where the new item is.
            defaultScroller.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Renames the active items after target down by one so the names stay Item0 to ItemN-1,
        /// then parks target inactive at the end. Example: removing Item1 of Item0 to Item3 renames
        /// Item2 and Item3 to Item1 and Item2.
        /// </summary>
        private void RemoveDefaultElement(RectTransform target)
        {
            for(int i = target.GetSiblingIndex() + 1, iMax = defaultItems.childCount; i < iMax; ++i)
            {
                GameObject sib = defaultItems.GetChild(i).gameObject;
                // The first inactive child ends the active prefix, so the renaming stops there.
                if (sib.activeSelf)
                {
                    sib.name = "Item" + (i - 1);
                }
                else
                {
                    break;
                }
            }

            target.name = "Item";
            target.SetAsLastSibling();
            target.gameObject.SetActive(false);

            UpdateDefaultItemsSize();
        }



        ///==============================================================================================================
        ///Preset Queue
        public void AddPresetQueueElement(LEElementWeight elem)
        {
            //Find position to add
            int index = 0;
            // Same reuse-or-clone append as AddDefaultElement, here for the preset queue, and with
            // the same need for at least one child in the container.
            for (int i = presetQueueItems.childCount - 1; i >= 0; --i)
            {
                if (presetQueueItems.GetChild(i).gameObject.activeSelf)
                {
                    index = i + 1;
                    break;
                }
            }

            //Find or create target
            LEGenPresetQueueElem target = null;
            if (index < presetQueueItems.childCount)
            {
                target = presetQueueItems.GetChild(index).GetComponent<LEGenPresetQueueElem>();
            }
            else
            {
                target = presetQueueItems.GetChild(index - 1).GetComponent<LEGenPresetQueueElem>();
                target = GameObject.Instantiate<LEGenPresetQueueElem>(target);
                target.transform.SetParent(presetQueueItems, false);
            }

            //Add model & Update view
            target.name = "Item" + index;
            target.gameObject.SetActive(true);

            target.model.Reset();
            target.model.type = elem.type;
            target.model.subtype = elem.subType;
            target.model.color = elem.color;
            target.model.hp = elem.hp;

            target.UpdateView();

            UpdatePresetQueueItemsSize();
            // The queue grows to the right rather than down, so it scrolls to the horizontal end
            // at 1.
            presetQueueScroller.horizontalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Same rename-then-park removal as RemoveDefaultElement, for the preset queue.
        /// </summary>
        private void RemovePresetQueueElement(RectTransform target)
        {
            for (int i = target.GetSiblingIndex() + 1, iMax = presetQueueItems.childCount; i < iMax; ++i)
            {
                GameObject sib = presetQueueItems.GetChild(i).gameObject;
                if (sib.activeSelf)
                {
                    sib.name = "Item" + (i - 1);
                }
                else
                {
                    break;
                }
            }

            target.name = "Item";
            target.SetAsLastSibling();
            target.gameObject.SetActive(false);

            UpdatePresetQueueItemsSize();
        }



        ///==============================================================================================================
        ///Round
        private void AddRoundElement(LEElementWeight elem)
        {
            //Find position to add
            int index = 0;
            // Same reuse-or-clone append as AddDefaultElement, for the round section.
            for (int i = roundItems.childCount - 1; i >= 0; --i)
            {
                if (roundItems.GetChild(i).gameObject.activeSelf)
                {
                    index = i + 1;
                    break;
                }
            }

            //Find or create target
            LEGenRoundElem target = null;
            if (index < roundItems.childCount)
            {
                target = roundItems.GetChild(index).GetComponent<LEGenRoundElem>();
            }
            else
            {
                target = roundItems.GetChild(index - 1).GetComponent<LEGenRoundElem>();
                target = GameObject.Instantiate<LEGenRoundElem>(target);
                target.transform.SetParent(roundItems, false);
            }

            //Add model & Update view
            target.name = "Item" + index;
            target.gameObject.SetActive(true);

            target.model.Reset();
            target.model.type = elem.type;
            target.model.subtype = elem.subType;
            target.model.color = elem.color;
            target.model.hp = elem.hp;

            target.UpdateView();

            UpdateRoundItemsSize();
            roundScroller.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Same rename-then-park removal as RemoveDefaultElement, for the round section.
        /// </summary>
        private void RemoveRoundElement(RectTransform target)
        {
            for (int i = target.GetSiblingIndex() + 1, iMax = roundItems.childCount; i < iMax; ++i)
            {
                GameObject sib = roundItems.GetChild(i).gameObject;
                if (sib.activeSelf)
                {
                    sib.name = "Item" + (i - 1);
                }
                else
                {
                    break;
                }
            }

            target.name = "Item";
            target.SetAsLastSibling();
            target.gameObject.SetActive(false);

            UpdateRoundItemsSize();
        }



        ///==============================================================================================================
        ///Elim
        private void AddElimElement(LEElementWeight elem)
        {
            //Find position to add
            int index = 0;
            // Same reuse-or-clone append as AddDefaultElement, for the elim section.
            for (int i = elimItems.childCount - 1; i >= 0; --i)
            {
                if (elimItems.GetChild(i).gameObject.activeSelf)
                {
                    index = i + 1;
                    break;
                }
            }

            //Find or create target
            LEGenElimElem target = null;
            if (index < elimItems.childCount)
            {
                target = elimItems.GetChild(index).GetComponent<LEGenElimElem>();
            }
            else
            {
                target = elimItems.GetChild(index - 1).GetComponent<LEGenElimElem>();
                target = GameObject.Instantiate<LEGenElimElem>(target);
                target.transform.SetParent(elimItems, false);
            }

            //Add model & Update view
            target.name = "Item" + index;
            target.gameObject.SetActive(true);

            target.model.Reset();
            target.model.type = elem.type;
            target.model.subtype = elem.subType;
            target.model.color = elem.color;
            target.model.hp = elem.hp;

            target.UpdateView();

            UpdateElimItemsSize();
            elimScroller.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Same rename-then-park removal as RemoveDefaultElement, for the elim section.
        /// </summary>
        private void RemoveElimElement(RectTransform target)
        {
            for (int i = target.GetSiblingIndex() + 1, iMax = elimItems.childCount; i < iMax; ++i)
            {
                GameObject sib = elimItems.GetChild(i).gameObject;
                if (sib.activeSelf)
                {
                    sib.name = "Item" + (i - 1);
                }
                else
                {
                    break;
                }
            }

            target.name = "Item";
            target.SetAsLastSibling();
            target.gameObject.SetActive(false);

            UpdateElimItemsSize();
        }



        ///==============================================================================================================
        ///Update Views
        private void UpdateGeneratorItems()
        {
            // Rebuilds the rows from _models. Child i shows _models[i], missing children are
            // cloned from the row just filled, and children past the model count are hidden. If
            // the container has no child at all, target is still null at the first clone, so the
            // container needs a template row.
            RectTransform target = null;
            int childCount = generatorItems.childCount;
            int itemCount = _models.Count;

            //Update or Init some items
            for (int i = 0, iMax = itemCount; i < iMax; ++i)
            {
                if(childCount > i)
                {
                    target = generatorItems.GetChild(i) as RectTransform;
                }
                else
                {
                    // Clones the previous row; UpdateGeneratorItem then overwrites all its shown
                    // fields.
                    target = GameObject.Instantiate<RectTransform>(target);
                    target.SetParent(generatorItems, false);
                }

                target.gameObject.SetActive(true);
                UpdateGeneratorItem(target);
            }

            //Hide unused items
            for (int i = itemCount, iMax = generatorItems.childCount; i < iMax; ++i)
            {
                GameObject go = generatorItems.GetChild(i).gameObject;
                go.name = "GenItem";
                go.SetActive(false);
            }


            UpdateGeneratorItemsSize();
            // 1 is the top of a vertical scroll view.
            generatorScroller.verticalNormalizedPosition = 1f;
        }

        private void UpdateGeneratorItem(RectTransform item)
        {
            // Reads the model by sibling index, so the row must already be in its final position
            // before this runs.
            LEGeneratorModel model = _models[item.GetSiblingIndex()];
            item.name = "GenItem_" + model.id;
            // Hides the delete icon so a reused row starts outside the two-click removal state.
            item.Find("ButtonIcon/IconDel").gameObject.SetActive(false);
            item.Find("ButtonMain/TextId").GetComponent<Text>().text = model.id.ToString();
            item.Find("ButtonMain/TextInfo").GetComponent<Text>().text = GetGeneratorInfo(model);
        }

        /// <summary>
        /// Counts the active prefix by walking back over trailing inactive children, then sets the
        /// height to 60 per row, minus the last 10-unit gap, plus 10 of padding. Example: 3 rows
        /// give 10 + 170 = 180, and no rows give 10.
        /// </summary>
        private void UpdateGeneratorItemsSize()
        {
            int activeCount = generatorItems.childCount;
            while (activeCount > 0 && !generatorItems.GetChild(activeCount - 1).gameObject.activeSelf)
            {
                --activeCount;
            }

            Vector2 size = generatorItems.sizeDelta;
            size.y = 10 + ((activeCount > 0) ? (activeCount * 60 - 10) : 0);
            generatorItems.sizeDelta = size;
        }

        /// <summary>
        /// Shows the row at newIndex, reusing a parked child or cloning the child before it.
        /// newIndex must be the new model's index, since UpdateGeneratorItem reads _models through
        /// the sibling index.
        /// </summary>
        private void AddGeneratorItem(int newIndex)
        {
            RectTransform target = null;
            if (newIndex < generatorItems.childCount)
            {
                target = generatorItems.GetChild(newIndex) as RectTransform;
            }
            else
            {
                RectTransform last = generatorItems.GetChild(newIndex - 1) as RectTransform;
                target = GameObject.Instantiate<RectTransform>(last);
                target.transform.SetParent(generatorItems, false);
            }

            target.gameObject.SetActive(true);
            UpdateGeneratorItem(target);

            UpdateGeneratorItemsSize();
            // 0 scrolls to the bottom, where the new row is.
            generatorScroller.verticalNormalizedPosition = 0f;
        }


        /// <summary>
        /// Builds a two-line summary for a row. The first line lists the element weights as
        /// type:weight pairs, or a use-main note. The second is a Use line naming each section that
        /// has at least one element. Example: one horizontal bomb at 500 plus two round elements
        /// give "HBomb:500 \nUse: [Round]".
        /// </summary>
        private string GetGeneratorInfo(LEGeneratorModel model)
        {
            StringBuilder sb = new StringBuilder();

            //ElementWeights
            if (model.elemWeightsEnabled)
            {
                MTJSONObject weights = model.elemWeights;
                List<MTJSONObject> objList = weights.list;
                for (int i = 0, iMax = objList.Count; i < iMax; ++i)
                {
                    // Each entry is a dict holding weight and an element dict with a type, plus an
                    // optional subType and color that both default to 0.
                    int weight = objList[i]["weight"].i;
                    ElementType type = (ElementType)objList[i]["element"]["type"].i;
                    int subType = objList[i]["element"].GetInt("subType", 0);      //Bomb type, Item type...
                    string typeStr = null;
                    // Jellies print their color name, bombs print a short name for the bomb
                    // subtype, and any other type prints its enum name. A bomb subtype outside the
                    // five cases leaves typeStr null, which concatenates as an empty string.
                    if (type == ElementType.Jelly)
                    {
                        typeStr = ((ElementColor)objList[i]["element"].GetInt("color", 0)).ToString();
                    }
                    else if (type == ElementType.Bomb)
                    {
                        switch ((BombType)subType)
                        {
                            case BombType.Horizontal:
                                typeStr = "HBomb";
                                break;
                            case BombType.Vertical:
                                typeStr = "VBomb";
                                break;
                            case BombType.Square:
                                typeStr = "SBomb";
                                break;
                            case BombType.Color:
                                typeStr = "ColorBomb";
                                break;
                            case BombType.Cross:
                                typeStr = "CrossBomb";
                                break;
                        }
                    }
                    else
                    {
                        typeStr = type.ToString();
                    }
                    sb.Append(typeStr + ":" + weight + " ");
                }
            }
            else
            {
                sb.Append("Same with Main drop");
            }
            sb.Append("\nUse:");
            // The default section appears as Limits in the summary.
            if(model.def.elementCount > 0)
            { 
                sb.Append(" [Limits]");
            }
            if(model.round.elementCount > 0)
            {
                sb.Append(" [Round]");
            }
            if (model.elim.elementCount > 0)
            {
                sb.Append(" [Elim]");
            }
            if (model.presetQueue.elementCount > 0)
            {
                sb.Append(" [Preset]");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Fills the weight container from _currModel.elemWeights, copying entry i into child i and
        /// cloning from the item just filled when children run out. The weights are shown even when
        /// elemWeightsEnabled is false; TextUseMain is then shown with them.
        /// </summary>
        private void UpdateElementWeightsView()
        {
            MTJSONObject weights = _currModel.elemWeights;
            LEElementWeight elemWeight = null;
            int childCount = elementWeightItems.childCount;
            int itemCount = weights.count;
            UpdateTitleCount(elementWeightsView, itemCount);

            //Update or Init some items
            for (int i = 0, iMax = itemCount; i < iMax; ++i)
            {
                if (childCount > i)
                {
                    elemWeight = elementWeightItems.GetChild(i).GetComponent<LEElementWeight>();
                }
                else
                {
                    // Clones the previous item; if the container has no child at all, elemWeight
                    // is still null here.
                    elemWeight = GameObject.Instantiate<LEElementWeight>(elemWeight);
                    elemWeight.transform.SetParent(elementWeightItems, false);
                }

                elemWeight.name = "Item" + i;
                elemWeight.gameObject.SetActive(true);
                // Reused items start with the delete icon hidden.
                elemWeight.transform.Find("ButtonIcon/IconDel").gameObject.SetActive(false);
                _currModel.CopyDataToElemWeight(weights[i], elemWeight);
                elemWeight.UpdateView();
            }

            //Hide unused items
            for (int i = itemCount, iMax = elementWeightItems.childCount; i < iMax; ++i)
            {
                GameObject go = elementWeightItems.GetChild(i).gameObject;
                go.name = "Item";
                go.SetActive(false);
            }

            // Restores the use-main flag that SaveCurrGenerator reads back.
            elementWeightsView.Find("TextUseMain").gameObject.SetActive(!_currModel.elemWeightsEnabled);
            LELevelConfigPanel.current.UpdateElementWeightsSize(elementWeightItems);
            // 0 scrolls to the left end.
            elementWeightsScroller.horizontalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Hides every weight item in place without reordering. The model's weights remain until
        /// SaveCurrGenerator finds no active item and trims them all.
        /// </summary>
        private void ClearElemWeightItems()
        {
            RectTransform parent = elementWeightItems;
            for (int i = 0, iMax = parent.childCount; i < iMax; ++i)
            {
                GameObject item = parent.GetChild(i).gameObject;
                item.name = "Item";
                item.SetActive(false);
            }

            UpdateTitleCount(elementWeightsView, 0);
        }

        /// <summary>
        /// Toggles a block of jelly weights at the front of the list, one for each COLOR_TABLE_BASE
        /// color, each at weight 1000. If the first item is already such a jelly, the block is
        /// cleared instead.
        /// </summary>
        private void AddColoredElemWeightItems()
        {
            RectTransform parent = elementWeightItems;
            RectTransform item = null;

            //Colored elemWeights already added: remove them instead
            item = parent.GetChild(0) as RectTransform;
            // Only the first item is checked, so any leading active jelly with a base color counts
            // as the block being present.
            if (item.gameObject.activeSelf)
            {
                LEElementWeight elemWeight = item.GetComponent<LEElementWeight>();
                if (elemWeight.type == ElementType.Jelly && Array.IndexOf(LELevelModel.COLOR_TABLE_BASE, elemWeight.color) != -1)
                {
                    ClearColoredElemWeightItems();
                    return;
                }
            }

            //Find position to add
            int index = 0;
            // Same last-active scan as the section adds; if nothing is active, item ends on child
            // 0, which then serves as the clone template.
            for (int i = parent.childCount - 1; i >= 0; --i)
            {
                item = parent.GetChild(i) as RectTransform;
                if (item.gameObject.activeSelf)
                {
                    index = i + 1;
                    break;
                }
            }

            string name = null;
            for (int i = 0, iMax = LELevelModel.COLOR_TABLE_BASE.Length; i < iMax; ++i)
            {
                if (index < parent.childCount)
                {
                    item = parent.GetChild(index) as RectTransform;
                }
                else
                {
                    // Clones whichever item was handled last; Reset below clears its old data.
                    item = GameObject.Instantiate<RectTransform>(item);
                    item.SetParent(parent, false);
                }

                item.gameObject.SetActive(true);
                // The names follow the color position i, which matches their place once the block
                // moves to the front.
                name = "Item" + i;
                item.name = name;
                item.Find("ButtonIcon/IconDel").gameObject.SetActive(false);
                LEElementWeight elemWeight = item.GetComponent<LEElementWeight>();
                // Reset clears what a reused item still holds before it becomes a jelly.
                elemWeight.Reset();
                elemWeight.type = ElementType.Jelly;
                elemWeight.color = LELevelModel.COLOR_TABLE_BASE[i];
                elemWeight.weight = 1000;
                elemWeight.UpdateView();

                index++;
            }

            //Move the new colored items to the front and rename the others
            if (index > LELevelModel.COLOR_TABLE_BASE.Length)
            {
                // Runs only when items existed before the block. Example: with 2 existing items
                // and 3 colors, index is 5 and innerIndex is 4. Moving child 4 to the front three
                // times turns A, B, c0, c1, c2 into c0, c1, c2, A, B, keeping the color order, and
                // A and B are renamed Item3 and Item4.
                int innerIndex = index - 1;
                for (int i = 0, iMax = LELevelModel.COLOR_TABLE_BASE.Length; i < iMax; ++i)
                {
                    parent.GetChild(innerIndex).SetAsFirstSibling();
                }

                for (int i = LELevelModel.COLOR_TABLE_BASE.Length; i < index; ++i)
                {
                    parent.GetChild(i).name = "Item" + i;
                }
            }

            LELevelConfigPanel.current.UpdateElementWeightsSize(parent);
            elementWeightsScroller.horizontalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Removes the block added by AddColoredElemWeightItems, taking it to fill the first
        /// COLOR_TABLE_BASE.Length children. Nothing happens unless the first item is an active
        /// jelly with a base color.
        /// </summary>
        private void ClearColoredElemWeightItems()
        {
            RectTransform parent = elementWeightItems;
            RectTransform item = parent.GetChild(0) as RectTransform;

            if (!item.gameObject.activeSelf)
            {
                return;
            }

            LEElementWeight elemWeight = item.GetComponent<LEElementWeight>();
            if(elemWeight.type != ElementType.Jelly || Array.IndexOf(LELevelModel.COLOR_TABLE_BASE, elemWeight.color) == -1)
            {
                return;
            }


            // Each pass parks the current first child inactive at the end, so afterwards the items
            // that followed the block start at index 0.
            for (int i = 0, iMax = LELevelModel.COLOR_TABLE_BASE.Length; i < iMax; ++i)
            {
                item = parent.GetChild(0) as RectTransform;
                item.SetAsLastSibling();
                item.name = "Item";
                item.gameObject.SetActive(false);
            }

            // Renames the remaining active prefix to match its new positions.
            for (int i = 0, iMax = parent.childCount; i < iMax; ++i)
            {
                GameObject go = parent.GetChild(i).gameObject;
                if (go.activeSelf == false)
                {
                    break;
                }

                go.name = "Item" + i;
            }

            LELevelConfigPanel.current.UpdateElementWeightsSize(parent);
            elementWeightsScroller.horizontalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Replaces this generator's weight items with the main drop list, read from the panel's
        /// own weight container. When preserveOthers is true, this generator's items that match no
        /// main entry are appended after it. The result lives only in the view until
        /// SaveCurrGenerator runs.
        /// </summary>
        private void CopyMainDropElemWeightItems(bool preserveOthers = true)
        {
            RectTransform parent = LELevelConfigPanel.current.elementWeightItems;

            List<LEElementWeight> mainList = new List<LEElementWeight>();
            // Collects the active prefix of the panel's main list.
            for(int i = 0, iMax = parent.childCount; i < iMax; ++i)
            {
                GameObject item = parent.GetChild(i).gameObject;
                if(item.activeSelf == false)
                {
                    break;
                }

                mainList.Add(item.GetComponent<LEElementWeight>());
            }



            parent = elementWeightItems;
            for (int i = 0, iMax = parent.childCount; i < iMax; ++i)
            {
                GameObject item = parent.GetChild(i).gameObject;
                if (item.activeSelf == false)
                {
                    break;
                }

                if (preserveOthers)
                {
                    LEElementWeight elemWeight = item.GetComponent<LEElementWeight>();
                    // Matching uses the Equals of LEElementWeight; an item equal to a main entry
                    // is dropped rather than duplicated.
                    int index = mainList.FindIndex( (LEElementWeight obj) => { return obj.Equals(elemWeight); });
                    if (index == -1)
                    {
                        mainList.Add(elemWeight);
                    }
                }

                // The item is hidden after the comparison; if it was preserved, its component
                // stays in mainList and is copied back below.
                item.SetActive(false);
                item.name = "Item";
            }

            UpdateTitleCount(elementWeightsView, mainList.Count);
            // Clones child 0 until there are enough children; a negative difference runs no
            // passes. Example: 7 entries and 5 children give 2 clones.
            for (int i = 0, iMax = (mainList.Count - parent.childCount); i < iMax; ++i)
            {
                GameObject.Instantiate<Transform>(parent.GetChild(0), parent, false);
            }

            // Entry i goes into child i, so the main entries come first and the preserved ones
            // follow.
            for(int i = mainList.Count - 1; i >= 0; --i)
            {
                LEElementWeight elemWeight = parent.GetChild(i).GetComponent<LEElementWeight>();
                elemWeight.name = "Item" + i;
                elemWeight.gameObject.SetActive(true);
                elemWeight.transform.Find("ButtonIcon/IconDel").gameObject.SetActive(false);
                elemWeight.CopyFrom(mainList[i], true);
            }

            LELevelConfigPanel.current.UpdateElementWeightsSize(parent);
            elementWeightsScroller.horizontalNormalizedPosition = 0f;

            // After an explicit copy the generator no longer uses the main drop.
            elementWeightsView.Find("TextUseMain").gameObject.SetActive(false);
        }

        /// <summary>
        /// Same fill as UpdateElementWeightsView for the default section. Element i of
        /// _currModel.def is copied into the view model of child i, extra children are hidden, and
        /// the list scrolls to its top.
        /// </summary>
        private void UpdateDefaultView()
        {
            LEGenDefaultModel def = _currModel.def;
            LEGenDefaultElem elemView = null;
            int childCount = defaultItems.childCount;
            int itemCount = def.elementCount;

            //Update or Init some items
            for (int i = 0, iMax = itemCount; i < iMax; ++i)
            {
                if (childCount > i)
                {
                    elemView = defaultItems.GetChild(i).GetComponent<LEGenDefaultElem>();
                }
                else
                {
                    elemView = GameObject.Instantiate<LEGenDefaultElem>(elemView);
                    elemView.transform.SetParent(defaultItems, false);
                }

                elemView.name = "Item" + i;
                elemView.gameObject.SetActive(true);
                elemView.model.CopyFrom(def.GetElementAt(i));
                elemView.UpdateView();
            }

            //Hide unused items
            for (int i = itemCount, iMax = defaultItems.childCount; i < iMax; ++i)
            {
                GameObject go = defaultItems.GetChild(i).gameObject;
                go.name = "Item";
                go.SetActive(false);
            }

            UpdateDefaultItemsSize();
            defaultScroller.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Same height rule as UpdateGeneratorItemsSize; it also writes the active count into the
        /// section title.
        /// </summary>
        private void UpdateDefaultItemsSize()
        {
            int activeCount = defaultItems.childCount;
            while (activeCount > 0 && !defaultItems.GetChild(activeCount - 1).gameObject.activeSelf)
            {
                --activeCount;
            }

            Vector2 size = defaultItems.sizeDelta;
            size.y = 10 + ((activeCount > 0) ? (activeCount * 60 - 10) : 0);
            defaultItems.sizeDelta = size;
            UpdateTitleCount(defaultView, activeCount);
        }

        /// <summary>
        /// Same fill for the preset queue; its cycles count also goes into InputCycles, which
        /// SaveCurrGenerator parses back.
        /// </summary>
        private void UpdatePresetQueueView()
        {
            LEGenPresetQueueModel presetQueue = _currModel.presetQueue;
            InputField input = presetQueueView.Find("InputCycles").GetComponent<InputField>();
            input.text = presetQueue.cycles.ToString();
            LEGenPresetQueueElem elemView = null;
            int childCount = presetQueueItems.childCount;
            int itemCount = presetQueue.elementCount;

            //Update or Init some items
            for (int i = 0, iMax = itemCount; i < iMax; ++i)
            {
                if (childCount > i)
                {
                    elemView = presetQueueItems.GetChild(i).GetComponent<LEGenPresetQueueElem>();
                }
                else
                {
                    elemView = GameObject.Instantiate<LEGenPresetQueueElem>(elemView);
                    elemView.transform.SetParent(presetQueueItems, false);
                }

                elemView.name = "Item" + i;
                elemView.gameObject.SetActive(true);
                elemView.model.CopyFrom(presetQueue.GetElementAt(i));
                elemView.UpdateView();
            }

            //Hide unused items
            for (int i = itemCount, iMax = presetQueueItems.childCount; i < iMax; ++i)
            {
                GameObject go = presetQueueItems.GetChild(i).gameObject;
                go.name = "Item";
                go.SetActive(false);
            }

            UpdatePresetQueueItemsSize();
            presetQueueScroller.horizontalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Sets width rather than height: 20 for the cycles box, plus 60 per item, minus the last
        /// 10-unit gap. Example: 4 items give 20 + 230 = 250, and no items give 20.
        /// </summary>
        private void UpdatePresetQueueItemsSize()
        {
            int activeCount = presetQueueItems.childCount;
            while (activeCount > 0 && !presetQueueItems.GetChild(activeCount - 1).gameObject.activeSelf)
            {
                --activeCount;
            }

            Vector2 size = presetQueueItems.sizeDelta;
            size.x = 20 + ((activeCount > 0) ? (activeCount * 60 - 10) : 0);    //Cycles box + (subviews.childCount * 60) - Right margin
            presetQueueItems.sizeDelta = size;
            UpdateTitleCount(presetQueueView, activeCount);
        }

        /// <summary>
        /// Same fill as UpdateDefaultView, for the round section.
        /// </summary>
        private void UpdateRoundView()
        {
            LEGenRoundModel round = _currModel.round;
            LEGenRoundElem elemView = null;
            int childCount = roundItems.childCount;
            int itemCount = round.elementCount;

            //Update or Init some items
            for (int i = 0, iMax = itemCount; i < iMax; ++i)
            {
                if (childCount > i)
                {
                    elemView = roundItems.GetChild(i).GetComponent<LEGenRoundElem>();
                }
                else
                {
                    elemView = GameObject.Instantiate<LEGenRoundElem>(elemView);
                    elemView.transform.SetParent(roundItems, false);
                }

                elemView.name = "Item" + i;
                elemView.gameObject.SetActive(true);
                elemView.model.CopyFrom(round.GetElementAt(i));
                elemView.UpdateView();
            }

            //Hide unused items
            for (int i = itemCount, iMax = roundItems.childCount; i < iMax; ++i)
            {
                GameObject go = roundItems.GetChild(i).gameObject;
                go.name = "Item";
                go.SetActive(false);
            }

            UpdateRoundItemsSize();
            roundScroller.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Same height and title rule as UpdateDefaultItemsSize, for the round section.
        /// </summary>
        private void UpdateRoundItemsSize()
        {
            int activeCount = roundItems.childCount;
            while (activeCount > 0 && !roundItems.GetChild(activeCount - 1).gameObject.activeSelf)
            {
                --activeCount;
            }

            Vector2 size = roundItems.sizeDelta;
            size.y = 10 + ((activeCount > 0) ? (activeCount * 60 - 10) : 0);
            roundItems.sizeDelta = size;
            UpdateTitleCount(roundView, activeCount);
        }

        /// <summary>
        /// Same fill as UpdateDefaultView, for the elim section.
        /// </summary>
        private void UpdateElimView()
        {
            LEGenElimModel elim = _currModel.elim;
            LEGenElimElem elemView = null;
            int childCount = elimItems.childCount;
            int itemCount = elim.elementCount;

            //Update or Init some items
            for (int i = 0, iMax = itemCount; i < iMax; ++i)
            {
                if (childCount > i)
                {
                    elemView = elimItems.GetChild(i).GetComponent<LEGenElimElem>();
                }
                else
                {
                    elemView = GameObject.Instantiate<LEGenElimElem>(elemView);
                    elemView.transform.SetParent(elimItems, false);
                }

                elemView.name = "Item" + i;
                elemView.gameObject.SetActive(true);
                elemView.model.CopyFrom(elim.GetElementAt(i));
                elemView.UpdateView();
            }

            //Hide unused items
            for (int i = itemCount, iMax = elimItems.childCount; i < iMax; ++i)
            {
                GameObject go = elimItems.GetChild(i).gameObject;
                go.name = "Item";
                go.SetActive(false);
            }

            UpdateElimItemsSize();
            elimScroller.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Same height and title rule as UpdateDefaultItemsSize, for the elim section.
        /// </summary>
        private void UpdateElimItemsSize()
        {
            int activeCount = elimItems.childCount;
            while (activeCount > 0 && !elimItems.GetChild(activeCount - 1).gameObject.activeSelf)
            {
                --activeCount;
            }

            Vector2 size = elimItems.sizeDelta;
            size.y = 10 + ((activeCount > 0) ? (activeCount * 60 - 10) : 0);
            elimItems.sizeDelta = size;
            UpdateTitleCount(elimView, activeCount);
        }

        /// <summary>
        /// Replaces everything after the title's last space with "(count)". Example: "Round (3)"
        /// with count 5 becomes "Round (5)"; a title with no space becomes just "(5)", since
        /// LastIndexOf returns -1 and the kept part is empty.
        /// </summary>
        private void UpdateTitleCount(RectTransform view, int count)
        {
            Text title = view.Find("ButtonTitle/Text").GetComponent<Text>();
            string str = title.text;
            str = str.Substring(0, str.LastIndexOf(' ') + 1);
            str += "(" + count + ")";
            title.text = str;
        }

        /// <summary>
        /// Counts the active prefix of the weight items, as the size methods do, and writes it into
        /// the weights title.
        /// </summary>
        private void UpdateElemWeightsTitleCount()
        {
            int activeCount = elementWeightItems.childCount;
            while (activeCount > 0 && !elementWeightItems.GetChild(activeCount - 1).gameObject.activeSelf)
            {
                --activeCount;
            }

            UpdateTitleCount(elementWeightsView, activeCount);
        }


        

        ///==============================================================================================================
        private void ShowGenerator(int index)
        {
            // Opens _models[index], which must be in range: it becomes _currModel and every
            // section of generatorView is rebuilt from it, replacing anything left in the view.
            _currModel = _models[index];

            //UI
            generatorView.SetActive(true);
            UpdateElementWeightsView();
            UpdateDefaultView();
            UpdatePresetQueueView();
            UpdateRoundView();
            UpdateElimView();

            //RedCarpetTarget
            bool haveRedCarpet = LELevelConfigPanel.current.HasRedCarpetTarget;
            // The red carpet toggle is visible only when the level has a red carpet target, and
            // isOn is refreshed from the model only in that case.
            Toggle toggleGeneRedCarpet = generatorView.transform.Find("ToggleGeneRedCarpetRolls").GetComponent<Toggle>();
            toggleGeneRedCarpet.gameObject.SetActive(haveRedCarpet);
            if (haveRedCarpet)
            {
                toggleGeneRedCarpet.isOn = _currModel.geneRedCarpetRolls;
            }
        }

        /// <summary>
        /// Copies the open view back into _currModel section by section. Entry i is overwritten
        /// from active child i, entries are appended when the model has fewer, and model entries
        /// past the active count are removed. Example: a model with 5 default elements and 3 active
        /// items keeps 3, overwritten, and drops entries 4 and then 3.
        /// </summary>
        private void SaveCurrGenerator()
        {
            int index = 0;
            int iMax = 0;
            int lastIndex = 0;



            //elemWeightsEnabled
            bool useMain = elementWeightsView.Find("TextUseMain").gameObject.activeSelf;
            _currModel.elemWeightsEnabled = !useMain;


            //ElemWeights
            MTJSONObject weights = _currModel.elemWeights;
            index = 0;
            iMax = elementWeightItems.childCount;
            for (; index < iMax; ++index)
            {
                GameObject item = elementWeightItems.GetChild(index).gameObject;
                if (item.activeSelf)
                {
                    MTJSONObject elemWeight = weights[index];
                    // A null from the indexer counts as a missing entry. Because entries 0 to
                    // index-1 exist by then, the dict appended at the end lands at index.
                    if (elemWeight == null)
                    {
                        elemWeight = MTJSONObject.CreateDict();
                        weights.Add(elemWeight);
                    }

                    _currModel.CopyElemWeightToData(item.GetComponent<LEElementWeight>(), elemWeight);
                }
                else
                {
                    break;
                }
            }
            //Remove others
            lastIndex = weights.count - 1;
            for (; lastIndex >= index; --lastIndex)
            {
                weights.RemoveAt(lastIndex);
            }



            //DefaultElements
            LEGenDefaultModel def = _currModel.def;
            // Default elements, preset queue, round and elim repeat the same overwrite, append and
            // trim sync on their own models, with a null from GetElementAt treated as a missing
            // element.
            index = 0;
            iMax = defaultItems.childCount;
            for (; index < iMax; ++index)
            {
                GameObject item = defaultItems.GetChild(index).gameObject;
                if (item.activeSelf)
                {
                    LEGenDefaultElemModel elem = def.GetElementAt(index);
                    if (elem == null)
                    {
                        elem = new LEGenDefaultElemModel();
                        def.AddElement(elem);
                    }

                    elem.CopyFrom(item.GetComponent<LEGenDefaultElem>().model);
                }
                else
                {
                    break;
                }
            }
            //Remove others
            lastIndex = def.elementCount - 1;
            for (; lastIndex >= index; --lastIndex)
            {
                def.RemoveElementAt(lastIndex);
            }

            //PresetQueue
            LEGenPresetQueueModel presetQueue = _currModel.presetQueue;
            InputField input = presetQueueView.Find("InputCycles").GetComponent<InputField>();
            // int.Parse throws a FormatException on empty or non-numeric text. By then the weights
            // and default elements are already written, while the preset, round, elim and red
            // carpet values keep their old state.
            presetQueue.cycles = int.Parse(input.text);
            index = 0;
            iMax = presetQueueItems.childCount;
            for (; index < iMax; ++index)
            {
                GameObject item = presetQueueItems.GetChild(index).gameObject;
                if (item.activeSelf)
                {
                    LEGenPresetQueueElemModel elem = presetQueue.GetElementAt(index);
                    if (elem == null)
                    {
                        elem = new LEGenPresetQueueElemModel();
                        presetQueue.AddElement(elem);
                    }

                    elem.CopyFrom(item.GetComponent<LEGenPresetQueueElem>().model);
                }
                else
                {
                    break;
                }
            }
            //Remove others
            lastIndex = presetQueue.elementCount - 1;
            for (; lastIndex >= index; --lastIndex)
            {
                presetQueue.RemoveElementAt(lastIndex);
            }

            //RoundElemWeight
            LEGenRoundModel round = _currModel.round;
            index = 0;
            iMax = roundItems.childCount;
            for (; index < iMax; ++index)
            {
                GameObject item = roundItems.GetChild(index).gameObject;
                if (item.activeSelf)
                {
                    LEGenRoundElemModel elem = round.GetElementAt(index);
                    if (elem == null)
                    {
                        elem = new LEGenRoundElemModel();
                        round.AddElement(elem);
                    }

                    elem.CopyFrom(item.GetComponent<LEGenRoundElem>().model);
                }
                else
                {
                    break;
                }
            }
            //Remove others
            lastIndex = round.elementCount - 1;
            for (; lastIndex >= index; --lastIndex)
            {
                round.RemoveElementAt(lastIndex);
            }

            //ElimElemWeight
            LEGenElimModel elim = _currModel.elim;
            index = 0;
            iMax = elimItems.childCount;
            for (; index < iMax; ++index)
            {
                GameObject item = elimItems.GetChild(index).gameObject;
                if (item.activeSelf)
                {
                    LEGenElimElemModel elem = elim.GetElementAt(index);
                    if (elem == null)
                    {
                        elem = new LEGenElimElemModel();
                        elim.AddElement(elem);
                    }

                    elem.CopyFrom(item.GetComponent<LEGenElimElem>().model);
                }
                else
                {
                    break;
                }
            }
            //Remove others
            lastIndex = elim.elementCount - 1;
            for (; lastIndex >= index; --lastIndex)
            {
                elim.RemoveElementAt(lastIndex);
            }

            //GeneRedCarpetRolls
            Toggle toggleGeneRedCarpet = generatorView.transform.Find("ToggleGeneRedCarpetRolls").GetComponent<Toggle>();
            // isOn is read even while the toggle is hidden, so in that case it stores whatever the
            // toggle last held.
            _currModel.geneRedCarpetRolls = toggleGeneRedCarpet.isOn;
        }
    }
}
