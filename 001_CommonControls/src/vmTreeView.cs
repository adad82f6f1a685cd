/*
 * Tree-view side of the message views. It selects nodes by path and decorates field nodes with
 * mapping rules. A rule goes on the node found in _fieldNodes by alias, segment and sequence
 * number, or on the root for whole-message rules. AddRule stores a MessageNodeInfo in the node's
 * Tag, appends the rule's tooltip text and adds an "Inbound rule(s)..." marker to the label;
 * DeleteRule strips these again. OnLoadMessageStart and OnLoadMessageEnd bracket a reload: they
 * clear the tree, suspend painting, and in Mapper mode detach and then reattach the drag handler.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using HL7MAPPING;

namespace CommonControls
{
    public class vmTreeView : vmMessageView
    {
        protected int _CurSegNum = 0;  // tree node index - can be negative
        protected int _CurFldNum = 0;  // tree node index - can be negative
        protected int _TotalFldNumEvent; // total fileds in the event
        /// <summary>
        /// This is the list AddRule and DeleteRule search; nodes outside it cannot receive rules.
        /// </summary>
        protected List<TreeNode> _fieldNodes = null;// reference(s) to joined nodes - may contain more that one node
        protected List<TreeNode> _segNodes = new List<TreeNode>();
        protected TreeView _MyTreeView = null;

        /// <summary>
        /// Set to true by SelectRulesInTheList just before it selects a node.
        /// </summary>
        public bool FromExternalSelection = false;

        public vmTreeView(vmMediator mediator, MessageViewType viewType, TreeView MyTreeView)
            : base(mediator, viewType)
        {
            _MyTreeView = MyTreeView;
            _fieldNodes = new List<TreeNode>();
        }
        public virtual void SelectByPath(string PathToNode)
        {
            // unselect node
            _MyTreeView.SelectedNode = null;

            // Each root is searched depth-first. The loop ignores CheckNode's result, so a match
            // under a later root replaces an earlier one.
            foreach (TreeNode n in _MyTreeView.Nodes)
            {
                CheckNode(n, PathToNode);
            }
        }
        /// <summary>
        /// Only _fieldNodes is reset here; _segNodes is cleared by ClearTree.
        /// </summary>
        public void Reset(bool NotTree = false) // set NotTree if we do not want to reset tree, only internal state
        {
            if (_fieldNodes != null)
                _fieldNodes.Clear();
            else
                _fieldNodes = new List<TreeNode>();
            if (!NotTree)
                _MyTreeView.Nodes.Clear();
        }
        protected void OnLoadMessageStart()
        {
            ClearTree();
            if (MessageViewType == MessageViewType.Mapper)
                _MyTreeView.ItemDrag -= ItemDrag;
            // This must be paired with OnLoadMessageEnd, which calls EndUpdate.
            _MyTreeView.BeginUpdate();
        }
        private void ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The dragged node is made current first, and the drag itself is started by the tree's
            // parent through IDragDrop.
            _MyTreeView.SelectedNode = e.Item as TreeNode;
            (_MyTreeView.Parent as IDragDrop).DoMyDragDrop(e.Item, DragDropEffects.Move);
        }
        protected void OnLoadMessageEnd()
        {
            _MyTreeView.EndUpdate();
            if (MessageViewType == MessageViewType.Mapper)
                _MyTreeView.ItemDrag += ItemDrag;
        }
        private bool CheckNode(TreeNode n, string PathToNode)
        {
            // Rule-bearing nodes match on their event-structure path. Nodes with string tags match
            // on text or tag, such as the "FieldSeparator" node added by MSH_Fields_Patch.
            if (n.Tag is MessageNodeInfo && (n.Tag as MessageNodeInfo).IndexPathInEventStructure == PathToNode)
            {
                _MyTreeView.SelectedNode = n;
                return true;
            }
            if (n.Tag is String)
            {
                if (n.Text == PathToNode || n.Tag.ToString() == PathToNode)
                {
                    _MyTreeView.SelectedNode = n;
                    return true;
                }
            }

            foreach (TreeNode child in n.Nodes)
            {
                if (CheckNode(child, PathToNode))
                    return true;
            }

            return false;
        }
        protected void ClearTree()
        {
            _segNodes.Clear();
            _MyTreeView.Nodes.Clear();
        }

        // select rule tree view node
        public void SelectRulesInTheList(MsgRule rule)
        {
            FromExternalSelection = true;
            // When no field node matches, the current selection is left unchanged.
            TreeNode fieldNode = FindFieldNodeByAliasSegmentField(rule.Alias, rule.Segment, rule.SequenceNum);

            if (fieldNode != null)
            {
                _MyTreeView.SelectedNode = fieldNode;
            }

        }

        // Adds new field indexing element (if not already present) 
        public void MSH_Fields_Patch(TreeNode parTreeViewNode)
        {
            // pars's 1st child (if exists) of segment type is the first field of a segment
            // we expect its Text to be "3. Sending Application" or "3. Sending Facility" or "5. Receiving Application" or "6. Receiving Facility" 

            TreeNode FirstFieldNode = parTreeViewNode.Nodes[0];
            TreeNode NextFieldNode = null;
            string NextFieldText;
            int idx;
            // Each child i is renumbered to i+2, keeping its text from the first '.', so "1.
            // Encoding Characters" becomes "2. Encoding Characters". Once the field separator has
            // been inserted it is child 0, so a repeated call returns before renumbering anything.
            for (int i = 0; i < FirstFieldNode.Nodes.Count; i++)
            {
                NextFieldNode = FirstFieldNode.Nodes[i];
                NextFieldText = NextFieldNode.Text;

                if (NextFieldText.Replace(" ", "").Contains("FieldSeparator"))
                    return;
                idx = NextFieldText.IndexOf(".");
                NextFieldText = (i + 2).ToString() + NextFieldText.Substring(idx);
                NextFieldNode.Text = NextFieldText;
            }

            // The inserted node has a string tag, which CheckNode can match by the path
            // "FieldSeparator".
            FirstFieldNode.Nodes.Insert(0, "1. Field Separator");
            FirstFieldNode.Nodes[0].Tag = "FieldSeparator";
        }

        #region rules

        // create rule 
        public MessageNodeInfo AddRule(MsgRule rule)
        {
            MessageNodeInfo ret = null;
            TreeNode fieldNode = null;

            // Whole-message rules are attached to the root node, if any.
            if (rule.IsEntireMessageRule())
            {
                if (_MyTreeView.Nodes.Count > 0)
                    fieldNode = _MyTreeView.Nodes[0];
            }
            else
            {
                fieldNode = FindFieldNodeByAliasSegmentField(rule.Alias, rule.Segment, rule.SequenceNum);
            }

            if (fieldNode != null)
            {
                int FieldIndex = -1;
                int SegmentIndex = -1;
                int TotalIndex = -1;
                string FieldType = "";
                string FieldValue = "";
                string IndexPathInEventStructure = "";
                string Comment = "";

                if (fieldNode.Tag != null) // check kinda overkill since node with null Tag is ignored in findfieldnode()
                {
                    // An identical rule returns the node's existing info without touching its
                    // label or tooltip.
                    MessageNodeInfo mni = fieldNode.Tag as MessageNodeInfo;

                    // skip adding identical rules
                    if (MsgRule.IsEqual(mni.RuleInfo, rule))
                        return mni;

                    // Position data comes from the node's current info and rule data from the new
                    // rule; with a null Tag the indices stay -1.
                    TotalIndex = mni.TotalFielldIndex;
                    FieldIndex = mni.FielldIndex;
                    SegmentIndex = mni.SegmentIndex;
                    FieldType = mni.FieldType;
                    FieldValue = mni.FieldValue;
                    IndexPathInEventStructure = mni.IndexPathInEventStructure;
                    Comment = rule.Comment;
                }
                ret = new MessageNodeInfo(TotalIndex,
                                                FieldIndex, SegmentIndex, IndexPathInEventStructure, FieldType,
                                                rule.MessageField, rule.Alias, rule.Segment, rule.TableName, rule.TableField,
                                                Comment, rule.SequenceNum, rule.Component, rule.Repetition,
                                                rule.SubComponent, rule.EventType, FieldValue);

                string rules = ret.BuildToolTipText(false, RulesDirection.Inbound);
                // The first rule adds " -> Inbound rule... " to the label, on a new line if the
                // tooltip was empty. Later rules turn "rule..." into "rules...", and the test
                // relies on "rule" appearing in the tooltip text.
                if (!fieldNode.ToolTipText.Contains("rule"))
                {
                    if (fieldNode.ToolTipText == "")
                        fieldNode.Text += "\r\n";

                    fieldNode.Text += " -> Inbound rule... ";
                }
                else
                {
                    // now we have at least 2 rules assigned
                    fieldNode.Text = fieldNode.Text.Replace("rule...", "rules...");
                }
                fieldNode.ToolTipText = fieldNode.ToolTipText + (fieldNode.ToolTipText != "" ? "\r\n" : "") + rules;

                // The Tag now holds the latest rule's info, which the next IsEqual check compares
                // against.
                fieldNode.Tag = ret;
            }
            return ret;
        }
        public bool SameTypeSelected(string EvType)
        {
            // A match is decided by the root node's text alone.
            if (_MyTreeView.Nodes.Count > 0 && _MyTreeView.Nodes[0].Text == EvType)
            {
                return true;
            }
            return false;
        }

        private TreeNode FindFieldNodeByAliasSegmentField(string Alias, string Segment, int SeqNum)
        {
            // This is a linear search returning the first node whose rule matches all three keys;
            // nodes with a null Tag are skipped.
            foreach (TreeNode node in _fieldNodes)
            {
                if (node.Tag != null)
                {
                    MessageNodeInfo msgNode = node.Tag as MessageNodeInfo;
                    if (msgNode.RuleInfo.Alias == Alias && msgNode.RuleInfo.Segment == Segment && msgNode.RuleInfo.SequenceNum == SeqNum)
                        return node;
                }
            }
            return null;
        }

        public void DeleteAllRulesByTable(MsgRule rule, List<MsgRule> AllRules)
        {
            foreach (MsgRule r in AllRules)
            {
                // Every rule sharing the table name and field is removed, including the passed
                // rule when it is in the list.
                if ((rule.TableName == r.TableName) && (rule.TableField == r.TableField))
                    DeleteRule(r);
            }
        }

        public void DeleteRule(MsgRule rule)
        {
            TreeNode fieldNode = null;

            if (rule.IsEntireMessageRule())
            {
                if (_MyTreeView.Nodes.Count > 0)
                    fieldNode = _MyTreeView.Nodes[0];
            }
            else
            {
                fieldNode = FindFieldNodeByAliasSegmentField(rule.Alias, rule.Segment, rule.SequenceNum);
            }

            if (fieldNode != null)
            {
                // Positions are zeroed because the info is built only to regenerate the tooltip
                // text, and removal relies on it matching the text AddRule appended.
                MessageNodeInfo n = new MessageNodeInfo(0, 0, 0, "", "", rule.MessageField, rule.Alias, rule.Segment,
                                                        rule.TableName, rule.TableField, rule.Comment,
                                            rule.SequenceNum, rule.Component, rule.Repetition,
                                            rule.SubComponent, rule.EventType, "");
                string BuildedToolTip = n.BuildToolTipText(false, RulesDirection.Inbound);
                fieldNode.ToolTipText = fieldNode.ToolTipText.Replace(BuildedToolTip, "");

                // Only one leading or trailing "\r\n" is trimmed, and then doubled breaks left
                // inside are collapsed.
                if (fieldNode.ToolTipText.IndexOf("\r\n") == 0)
                    fieldNode.ToolTipText = fieldNode.ToolTipText.Substring(2);
                else if (
fieldNode.ToolTipText.LastIndexOf("\r\n") == fieldNode.ToolTipText.Length - 2)
                    fieldNode.ToolTipText = fieldNode.ToolTipText.Substring(0, fieldNode.ToolTipText.Length - 2);
                fieldNode.ToolTipText = fieldNode.ToolTipText.Replace("\r\n\r\n", "\r\n");
                // Without any "rule" left in the tooltip, the label marker is removed entirely.
                if (!fieldNode.ToolTipText.Contains("rule"))
                {
                    fieldNode.Text = fieldNode.Text.Replace(" -> Inbound rule... ", "");
                }
                // IndexOf equals LastIndexOf when "rule" occurs at most once, so deleting one of
                // two rules turns "rules..." back into "rule...".
                if (fieldNode.ToolTipText.IndexOf("rule") == fieldNode.ToolTipText.LastIndexOf("rule"))
                {
                    fieldNode.Text = fieldNode.Text.Replace("rules...", "rule...");
                }
            }
        }

        #endregion
    }
}
