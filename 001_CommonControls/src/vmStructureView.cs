/*
 * Declares the shared vocabulary for structure views: two enums for view layout and data source,
 * delegate signatures for callbacks about rules, event types, opened files and edit state, and the
 * IStructureView contract. Several signatures carry optional flags that callers may omit:
 * RebuildOutputMessage and FromSelection default to false, ReloadStructure to true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using HL7MAPPING;

namespace CommonControls
{
    public enum StructureViewType { MessageAndStructureView, StructureOnlyView }
    public enum StructureSource { HL7, DICOM }
    /// <summary>
    /// Takes a rule list and returns a list of OpenedMessageFile; RebuildOutputMessage stays false
    /// unless passed.
    /// </summary>
    public delegate List<OpenedMessageFile> LoadRulesForEventTypeHandler(List<MsgRule> rules,
                bool FromSourceSwitch, bool RebuildOutputMessage = false);
    public delegate void OnOpenMessageFileHandler(string newPath);
    public delegate void BeforeSelectEventTypeHandler(string NewType);
    public delegate void SelectEventTypeHandler(string EventType);
    /// <summary>
    /// Returns a bool and takes three required flags controlling list reload, adding and selection.
    /// </summary>
    public delegate bool AddRuleHandler(MsgRule rule, bool ReloadList, bool AddToList,
        bool SelectAdded, bool RebuildOutputMessage = false);
    public delegate bool UpdateRuleHandler(MsgRule OldRule, MsgRule NewRule, bool ReloadList);
    public delegate void DeleteRuleHandler(MsgRule rule, bool ReloadList, bool RebuildOutputMessage = false);
    public delegate void DeleteAllRulesByTableHandler(MsgRule rule);
    public delegate void SelectRulesInTheListHandler(MsgRule rule, SelectionSource ByWhat);
    public delegate void SwitchToOutboundResponseHandler(string SourceEvType);
    public delegate void ClearRulesHandler();
    public delegate void SetEditedSavedValuesHandler(bool AddAsterisk);
    public delegate void ExecuteInboundTestHandler(string MessageText);
    /// <summary>
    /// Returns a string for an index and reports IsInUse and IsEnabled through out parameters,
    /// which every implementation must assign.
    /// </summary>
    public delegate string GetItemValues(int Idx, out bool IsInUse, out bool IsEnabled);
    public delegate List<OpenedMessageFile> GetOpenedFilesByEventTypeHandler(string EvType);
    public interface IStructureView
    {
        /// <summary>
        /// Besides its string result, it reports RulesFound through an out parameter that every
        /// implementation must assign.
        /// </summary>
        string LoadFirstRuleFromFile(HL7Rules rules, string CurrentEventType, RulesDirection CurrentDirection,
            StructureSource CurrentSource, out bool RulesFound);
        void LoadSelectedType(bool FromSourceSwitch, bool ReloadStructure = true, bool FromSelection = false);
        void LoadStructure(string EvType, List<MsgRule> rules, bool SetToSaved, bool FromSourceSwitch,
            bool ReloadStructure = true, bool FromSelection = false);
        MessageNodeInfo AddRule(MsgRule rule, bool RebuildOutputMessage = false);
        void DeleteRule(MsgRule rule, bool RebuildOutputMessage = false);
        void DeleteAllRulesByTable(MsgRule rule,List<MsgRule> AllRules);
        void SetResponseInfo(string RespForEvent);
        string UpdateResponseInfo(string CurrResponse);
        void SelectRulesInTheList(MsgRule rule);
        void RedrawEventList();
        void SetCaptionLayout();
        void SynchronizeOutputStartData(string OldStart, string NewStart);

        void LoadData(Int64 StartValue);
    }
}
