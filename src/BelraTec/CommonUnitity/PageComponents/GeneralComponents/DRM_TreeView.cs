/*
 * Builds the HTML and jQuery script for a collapsible side-tree menu, with nodes taken either from
 * a fixed list or from every record of an entity type read through a database helper and mapped by
 * reflection. Both public methods first set the per-thread Title and refill the per-thread node
 * list, then call the shared renderer, which reads both, so rendering must follow a fill on the
 * same thread. The renderer writes each root node, one whose ID equals its ParentID, and then
 * recurses down the tree by matching each node's ParentID to its parent's ID.
 */
using System;
using System.Collections.Generic;
 
using System.Linq;
using System.Net;
using System.Text;

namespace BelraTec.CommonUnitity.PageComponents.GeneralComponents
{
    #region 前台展现的树
    /// <summary>
    /// 展现前台的树标签
    /// </summary>
    public class DRM_TreeView
    {
        #region 属性
        /// <summary>
        /// 树标签标题
        /// </summary>
        [field: ThreadStatic]
        public static string Title { get; set; }

        /// <summary>
        /// 展现的树标签的HTML内容字符串
        /// </summary>
        public string TreeViewHtmlContent { get; set; }

        /// <summary>
        /// 树的标签节点
        /// </summary>
        [field: ThreadStatic]
        private static List<TreeNodeEntity> _TreeNodes { get; set; }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取树菜单的HTML显示字符串
        /// </summary>
        /// <returns>菜单的HTML字符串</returns>
        public static string GetTreeViewHtmlContent()
        {
            // Title and the node list are static per thread, so the second overload's title stays
            // in effect for the thread's later calls until this one resets it.
            Title = "测试的树";

            _SetNodeItems();

            return _GetTreeViewHtmlContent();
        }

        /// <summary>
        /// Produces the same markup as the parameterless overload, but builds the nodes from all
        /// records of T. keyIDName names the Guid key property and parentIDName names a property
        /// that holds the parent object, whose property of the same key name gives ParentID.
        /// displayName names the text property, and linkUrlName and targetType are copied as they
        /// are onto every node.
        /// </summary>
        public static string GetTreeViewHtmlContent<T>(string title, string keyIDName, string parentIDName, 
            string displayName, 
            string linkUrlName, string targetType)
        {
            // Title goes into the header markup exactly as given, while node names are
            // HTML-encoded.
            Title = title;

            // This call must come before rendering, because _GetTreeViewHtmlContent reads the node
            // list that it replaces.
            _SetNodeItems<T>(keyIDName, parentIDName, displayName, linkUrlName, targetType);

            return _GetTreeViewHtmlContent();
        }
        #endregion

        #region 非公共方法

        /// <summary>
        /// 获取JS的前台代码
        /// </summary>
        /// <returns></returns>
        private static string GetJScript()
        {
            // The selectors '#tree' and '#sidetreecontrol' must match the ids written by
            // _GetTreeViewHtmlContent, or the treeview plugin has nothing to bind to. With
            // collapsed set to true, every branch starts closed.
            string jsContent = "<script type='text/javascript'> " +
                                                            "  $(function () { " +
                                                            "   $('#tree').treeview({  " +
                                                            "       collapsed: true,  " +
                                                            "       animated: 'medium', " +
                                                            "       control: '#sidetreecontrol', "  +
                                                            "       persist: 'location'  "  +
                                                             "      }); " +
                                                             "   })  " +
                                                             " </script>  ";

            return jsContent;
        }
        /// <summary>
        /// Puts the fragment together in this order: script, wrapper div, header, collapse and
        /// expand links, then the ul that the script targets, with all root and nested items inside
        /// it.
        /// </summary>
        private static string _GetTreeViewHtmlContent()
        {
            StringBuilder strHtmlContent = new StringBuilder();

            strHtmlContent.Append(GetJScript());

            strHtmlContent.Append("<div id='sidetree' style='margin:8px'>");
            strHtmlContent.Append("<div class='treeheader'><h3>" + Title + " &nbsp;</h3></div>");
            strHtmlContent.Append("<div id='sidetreecontrol'><a href='#'>收缩节点</a> | <a href='?#'>展开节点</a></div>");
            strHtmlContent.Append("<ul id='tree'>");

            // An empty node list yields an empty ul, so the fragment still has balanced tags.
            strHtmlContent.Append(_BuildRootNodes());


            strHtmlContent.Append("</ul>");
            strHtmlContent.Append("</div>");

            return strHtmlContent.ToString();
        }

        /// <summary>
        /// 生成根节点的HTML
        /// </summary>
        /// <returns></returns>
        private static string _BuildRootNodes()
        {
            StringBuilder strContent = new StringBuilder();

            // Roots are marked by self-reference. A node whose ParentID points to an ID that is
            // not in the list is never reached from any root, so it is not rendered. If no fill
            // has run on this thread, _TreeNodes is null and Where throws ArgumentNullException.
            // For example, the fixed list has five self-referencing nodes, which gives five
            // top-level li items.
            IEnumerable<TreeNodeEntity> rootNodes = _TreeNodes.Where(rn => rn.ID == rn.ParentID);

            foreach (TreeNodeEntity rootNode in rootNodes)
            {
                strContent.Append("<li>");
                // Root names are bold and HTML-encoded. The href and target values are written
                // unchanged.
                strContent.Append("<a href='" + rootNode.LinkUrlName + "' target='" + rootNode.TargetType + "'><strong>" + WebUtility.HtmlEncode(rootNode.NodeName) + "</strong></a>");

                //根据表记录的关联关系 生成 子节点
                strContent.Append(_BuildSubNodes(rootNode));
                strContent.Append("</li>");
            }

            return strContent.ToString();
        }
        /// <summary>
        /// 根据关联关系生成子节点
        /// </summary>
        /// <param name="rootNode">根节点</param>
        /// <returns>子节点的HTML内容</returns>
        private static string _BuildSubNodes(TreeNodeEntity rootNode)
        {
            // Each node's children are found by scanning the whole list again, so n nodes cost
            // about n squared comparisons. The test ID != ParentID stops a root from being listed
            // as its own child, which would recurse without end. For the same reason, the parent
            // links between non-root nodes must not form a loop.
            StringBuilder subNodeContent = new StringBuilder();
            //找到所有 父ID为 根节点的节点
            IEnumerable<TreeNodeEntity> subNodes = _TreeNodes.Where(sn => sn.ParentID == rootNode.ID && sn.ID != sn.ParentID);
            //如果 查找到的所有子节点的个数不为零，则开始迭代子节点
            if (subNodes.Count() > 0)
            {
                // Count() runs the query once here, and the foreach below runs it again. A nested
                // ul is emitted only when there is at least one child, so leaf items carry no
                // empty list.
                subNodeContent.Append("<ul>");

                foreach (TreeNodeEntity subNode in subNodes)
                {
                    subNodeContent.Append("<li>");
                    subNodeContent.Append("<a href='" + subNode.LinkUrlName + "' target='" + subNode.TargetType + "'>" + WebUtility.HtmlEncode(subNode.NodeName) + "</a>");
                    //接着 迭代子菜单的子菜单项
                    subNodeContent.Append(_BuildSubNodes(subNode));
                    subNodeContent.Append("</li>");
                }

                subNodeContent.Append("</ul>");
            }
            //如果 没有子节点则把 子节点的集合 以空字符串 返回
            return subNodeContent.ToString();
        }


        /// <summary>
        /// 把菜单项设置为集合的项 
        /// </summary>
        private static void _SetNodeItems()
        {
            // Fixed sample data: five self-referencing roots, some with children, and two of those
            // children with children of their own. Every link is '#' and every target is empty.
            // The list is rebuilt on each call, so earlier nodes on the thread are discarded.
            _TreeNodes = new List<TreeNodeEntity>()
            {
                new TreeNodeEntity(){ID= Guid.Parse("4196D36E-1E0C-4F2B-BD58-EA398A96872B"),
                    ParentID= Guid.Parse("4196D36E-1E0C-4F2B-BD58-EA398A96872B"),
                    NodeName="个人数据管理",LinkUrlName="#",TargetType="" },

                        new TreeNodeEntity(){ID= Guid.Parse("A1FB0D4F-562A-4FC0-B1B7-B8877CBB4578"),
                    ParentID= Guid.Parse("4196D36E-1E0C-4F2B-BD58-EA398A96872B"),
                    NodeName="维护个人注册信息",LinkUrlName="#",TargetType="" },

                            new TreeNodeEntity(){ID= Guid.Parse("59DCEC99-873F-4050-AD42-1106685917D5"),
                    ParentID= Guid.Parse("4196D36E-1E0C-4F2B-BD58-EA398A96872B"),
                    NodeName="查看个人日志信息",LinkUrlName="#",TargetType="" },

                        new TreeNodeEntity(){ID= Guid.Parse("2E6306DF-9F52-45AD-B0A2-C9D2022EC738"),
                    ParentID= Guid.Parse("59DCEC99-873F-4050-AD42-1106685917D5"),
                    NodeName="个人业务操作日志信息",LinkUrlName="#",TargetType="" },

                        new TreeNodeEntity(){ID= Guid.Parse("AEB2F4A0-A844-4F8D-9D56-5DADACCCBD70"),
                    ParentID= Guid.Parse("59DCEC99-873F-4050-AD42-1106685917D5"),
                    NodeName="系统记录日志信息",LinkUrlName="#",TargetType="" },


                            new TreeNodeEntity(){ID= Guid.Parse("352AF4F0-F09F-4348-A31B-FBE74F8E02B5"),
                    ParentID= Guid.Parse("4196D36E-1E0C-4F2B-BD58-EA398A96872B"),
                    NodeName="定制工作桌面环境",LinkUrlName="#",TargetType="" },


                //个人数据管理 模块 结束

                new TreeNodeEntity(){ID= Guid.Parse("1ACE8EC3-B363-4F1F-8606-8236A9D2D931"),
                    ParentID= Guid.Parse("1ACE8EC3-B363-4F1F-8606-8236A9D2D931"),
                    NodeName="系统基础信息",LinkUrlName="#",TargetType="" },


                                new TreeNodeEntity(){ID= Guid.Parse("F8FEFF0C-0D24-4937-843B-9721CC1ABAF3"),
                    ParentID= Guid.Parse("1ACE8EC3-B363-4F1F-8606-8236A9D2D931"),
                    NodeName="组织机构信息",LinkUrlName="#",TargetType="" },

                                    new TreeNodeEntity(){ID= Guid.Parse("1B135543-C4D7-496D-AC7A-E1F5E4807228"),
                    ParentID= Guid.Parse("1ACE8EC3-B363-4F1F-8606-8236A9D2D931"),
                    NodeName="业务岗位信息",LinkUrlName="#",TargetType="" },

                                        new TreeNodeEntity(){ID= Guid.Parse("F8824181-91FD-4C64-A847-DF30424C5B8C"),
                    ParentID= Guid.Parse("1ACE8EC3-B363-4F1F-8606-8236A9D2D931"),
                    NodeName="人员基础信息",LinkUrlName="#",TargetType="" },

                                            new TreeNodeEntity(){ID= Guid.Parse("9367CA5D-28F7-4E65-9273-ADE6109A3FFE"),
                    ParentID= Guid.Parse("F8824181-91FD-4C64-A847-DF30424C5B8C"),
                    NodeName="审核人员注册信息",LinkUrlName="#",TargetType="" },

                                            new TreeNodeEntity(){ID= Guid.Parse("688D34D4-EB53-4DDB-8DF9-82EC64207FE0"),
                    ParentID= Guid.Parse("F8824181-91FD-4C64-A847-DF30424C5B8C"),
                    NodeName="配置系统人员岗位信息",LinkUrlName="#",TargetType="" },

                                    new TreeNodeEntity(){ID= Guid.Parse("3FAF4495-49C2-4AA6-A58E-8382E3963892"),
                    ParentID= Guid.Parse("1ACE8EC3-B363-4F1F-8606-8236A9D2D931"),
                    NodeName="系统期初数据",LinkUrlName="#",TargetType="" },


                //系统基础信息 模块 结束


                new TreeNodeEntity(){ID= Guid.Parse("BFC2B2B4-A1B2-4990-A8BC-572D45E3B129"),
                    ParentID= Guid.Parse("BFC2B2B4-A1B2-4990-A8BC-572D45E3B129"),
                    NodeName="门户内容信息管理",LinkUrlName="#",TargetType="" },


                                new TreeNodeEntity(){ID= Guid.Parse("E5B69E6A-AAAA-4A04-A075-AE70F22D445B"),
                    ParentID= Guid.Parse("BFC2B2B4-A1B2-4990-A8BC-572D45E3B129"),
                    NodeName="信息类别管理",LinkUrlName="#",TargetType="" },

                                    new TreeNodeEntity(){ID= Guid.Parse("45B8AF5E-D1F4-473C-8AEA-B345B923CEC6"),
                    ParentID= Guid.Parse("BFC2B2B4-A1B2-4990-A8BC-572D45E3B129"),
                    NodeName="信息专栏设置管理",LinkUrlName="#",TargetType="" },

                                    new TreeNodeEntity(){ID= Guid.Parse("F0D75F91-6C14-4D3F-A61B-E86BAE449815"),
                    ParentID= Guid.Parse("BFC2B2B4-A1B2-4990-A8BC-572D45E3B129"),
                    NodeName="信息内容管理",LinkUrlName="#",TargetType="" },

                //门户内容信息管理 模块 结束


                 new TreeNodeEntity(){ID= Guid.Parse("B86FE685-DF0F-4728-BCA0-062580E9E281"),
                    ParentID= Guid.Parse("B86FE685-DF0F-4728-BCA0-062580E9E281"),
                    NodeName="基础业务数据维护",LinkUrlName="#",TargetType="" },

                //基础业务数据维护 模块 结束

                new TreeNodeEntity(){ID= Guid.Parse("A95BF048-3849-4911-AE25-2D40D5A0D940"),
                    ParentID= Guid.Parse("A95BF048-3849-4911-AE25-2D40D5A0D940"),
                    NodeName="基础业务流程维护",LinkUrlName="#",TargetType="" },

            };
            
        }

        /// <summary>
        /// Fills the node list by reflection over T's public properties, matching each property by
        /// exact, case-sensitive name.
        /// </summary>
        private static void _SetNodeItems<T>(string keyIDName,string parentObjectName, 
            string displayName, 
            string linkUrlName, string targetType)
        {
            // The static node list is replaced on each call; like Title, each thread (each
            // request) has its own, so concurrent requests do not render each other's nodes.
            _TreeNodes = new List<TreeNodeEntity>();

            DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet.SearchCollectionOfObjectsValuesFromDB searchEntitiesFromDB
                = new DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet.SearchCollectionOfObjectsValuesFromDB();
            bool hasError;
            string errorMess;
            // Every returned record becomes exactly one node, in the order the list gives them.
            List<T> listEntities = searchEntitiesFromDB.ByNoConditionStringNoPage<T>(out hasError, out errorMess);

            foreach (T entity in listEntities)
            {
                TreeNodeEntity treeNodeEntity = new TreeNodeEntity();
                // A parameter name that matches no property leaves that field at its default:
                // Guid.Empty for ID or ParentID, or null for NodeName. If the key name matches
                // nothing, both IDs stay Guid.Empty and are equal, so every such node renders as a
                // root.
                foreach (System.Reflection.PropertyInfo property in entity.GetType().GetProperties())
                {
                    // The property must hold a Guid. Any other type throws InvalidCastException,
                    // and null throws NullReferenceException on unboxing.
                    if (property.Name == keyIDName) treeNodeEntity.ID = (Guid)property.GetValue(entity, null);
                    if (property.Name == parentObjectName)
                    {
                        // A null parent object throws NullReferenceException on GetType(), so
                        // every record needs a parent object, and a root's parent must carry the
                        // root's own key. For example, with keyIDName 'ID' and parentIDName
                        // 'Parent', a record with ID X and Parent.ID X is a root, and a record
                        // with ID Y and Parent.ID X is its child.
                        object parentEntity = property.GetValue(entity, null);
                        foreach (System.Reflection.PropertyInfo propertyParent in parentEntity.GetType().GetProperties())
                        {
                            // The parent's key is read under the same property name as the
                            // record's key, so parent and child types must share that name.
                            if (propertyParent.Name == keyIDName) treeNodeEntity.ParentID = (Guid)propertyParent.GetValue(parentEntity, null);
                        }
                    }
                    if (property.Name == displayName)
                    {
                        // A null display value throws NullReferenceException on ToString().
                        treeNodeEntity.NodeName = property.GetValue(entity, null).ToString();   //此属性是 字段值
                    }
                }

                // Every node gets the same href and target, so all items of a generated tree point
                // to the same address.
                treeNodeEntity.LinkUrlName = linkUrlName;   //此属性是 关联方法
                treeNodeEntity.TargetType = targetType;     //此属性是 关联对象

                // Nodes are rendered in the order they are added here, both among roots and among
                // siblings.
                _TreeNodes.Add(treeNodeEntity); 
            }

        }
        #endregion

        #region 树节点内部类
        /// <summary>
        /// 树菜单的节点
        /// </summary>
        public class TreeNodeEntity
        {
            /// <summary>
            /// 父节点ID
            /// </summary>
            public Guid ParentID { get; set; }

            /// <summary>
            /// 自身节点ID
            /// </summary>
            public Guid ID { get; set; }

            /// <summary>
            /// 节点名字
            /// </summary>
            public string NodeName { get; set; }

            /// <summary>
            /// 链接URL
            /// </summary>
            public string LinkUrlName { get; set; }

            /// <summary>
            /// 目标类型
            /// </summary>
            public string TargetType { get; set; } //表示了 目标类型 有 新弹出窗口

            /// <summary>
            /// 小贴士
            /// </summary>
            public string TipsString { get; set; }

        }        
        #endregion
    }
    #endregion

}
