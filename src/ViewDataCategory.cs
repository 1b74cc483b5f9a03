/*
 * Builds and owns the view data items of one category from a template file, keyed by the items'
 * upper-cased keys. The constructor checks its arguments, keeps the parent registry's AddRelation
 * as the relation handler and calls CreateViewData, which reads the first data element and creates
 * one ViewData per child. Relations are a separate step: CreateRelations reads the relations
 * element and hands each source and target pair to the parent. GetSerializedData returns data only
 * when the template's backup flag is true, while SetSerializedData applies data regardless of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>ビューデータ[ViewData_Category.cs]
    /// ビューデータカテゴリは、ビューデータテンプレートの情報から生成されます。
    /// ビューデータテンプレートに記載されているビュー情報からビューデータを生成します。
    /// </summary>
    public class ViewDataCategory : Dictionary<String, ViewData>
    {
        /// <summary>
        /// Element and attribute names read from the template: the data element with its backup
        /// flag, and the relations element whose children carry source and target.
        /// </summary>
        private const String TAG_DATA = "data";
        private const String ATTR_BACKUP = "backup";
        private const String TAG_RELATIONS = "relations";
        private const String ATTR_SOURCE = "source";
        private const String ATTR_TARGET = "target";

        private const String ERR_MSG_DOUBLE_DIFINITION = "ビューデータ[{0}]が二重定義されています。[{1}]";
        private const String ERR_MSG_CREATE_VIEWDATA = "ビューデータ構築時にエラーが発生しました。[{0}]";
        private const String ERR_MSG_INVALID_SOURCE = "参照先ビューデータが不明です。[{0}]";
        private const String ERR_MSG_INVALID_TARGET = "参照元ビューデータが不明です。[{0}]";
        private const String ERR_MSG_NOT_FOUND_TARGET = "参照元ビューデータ[{0}]が定義されていません。[{1}]";
        private const String ERR_MSG_CREATE_RELATION = "リレーション情報の構築に失敗しました。[{0}]";
        private const String ERR_MSG_INVALID_CATGEORY = "カテゴリ名が不正です。";
        private const String ERR_MSG_INVALID_SERILIZED_DATA = "不正カテゴリ[{0}]を含むシリアライズデータがセットされました。";
        private const String ERR_MSG_EMPTY_VIEWDATA_TEMPLATE = "ビューデータテンプレートがセットされていません。";
        private const String ERR_MSG_NULL_PARENT = "親ViewDataRegistryがnullで渡されました。";


        /// <summary>
        /// Read from the data element's backup attribute; while false, GetSerializedData returns
        /// null.
        /// </summary>
        private bool _backup = false;
        /// <summary>
        /// Set only by the template constructor; the default constructor leaves it null, but also
        /// leaves the template path empty, so CreateRelations returns before using it.
        /// </summary>
        private AddViewDataRelationHandler relationHandler;

        /// <summary>
        /// カテゴリ名
        /// </summary>
        private String _category = String.Empty;

        /// <summary>
        /// テンプレートファイル
        /// </summary>
        private String templateFile = String.Empty;


		/// <summary>
		/// デフォルトコンストラクタです。クエリー時の利用で呼ばれます。
		/// </summary>
		public ViewDataCategory()
		{
		}
		/// <summary>
		/// ビューデータカテゴリを生成します。
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="category"></param>
		/// <param name="templateFile"></param>
		/// <returns></returns>
        public ViewDataCategory( ViewDataRegistry parent, String category, String templateFile)
        {
            try
            {
                if (parent == null)
                {
                    throw new ApplicationException( ERR_MSG_NULL_PARENT);
                }
                if (RegistryUtility.IsEmptyKey( category))
                {
                    throw new ApplicationException( ERR_MSG_INVALID_CATGEORY);
                }
                _category = category;

                if (RegistryUtility.IsEmptyKey( templateFile))
                {
                    throw new ApplicationException( ERR_MSG_EMPTY_VIEWDATA_TEMPLATE);
                }
                this.templateFile = templateFile;

                // Relation pairs found later by XmlNodeToRelation are passed to the parent through
                // this handler rather than applied in this class.
                relationHandler = new AddViewDataRelationHandler( parent.AddRelation);

                CreateViewData();
            }
            catch (ApplicationException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// カテゴリに登録されているバックアップ値をシリアライズデータで返します。
        /// </summary>
        /// <returns></returns>
        public  Registry GetSerializedData()
        {
            try
            {
                // A category without backup and an empty category both return null, so callers
                // must handle null in either case.
                if (!_backup)
                {
                    return null;
                }

                Registry serial = new Registry();
                foreach (String key in Keys)
                {
                    serial[key] = this[key].GetSerilizedData();
                }
                if (serial.Count == 0)
                {
                    return null;
                }
                return serial;
            }
            catch (ApplicationException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// カテゴリにシリアライズデータを設定します。
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="update"></param>
        public void SetSerializedData( Registry serial, bool update)
        {
            try
            {
                // Entries are applied in turn and the first unknown key throws, so entries handled
                // before it keep their new values; keys must be upper-cased to match.
                foreach (String key in serial.Keys)
                {
                    if (!ContainsKey(key))
                    {
                        throw new ApplicationException(String.Format(ERR_MSG_INVALID_SERILIZED_DATA, key));
                    }
                    this[key].SetSerializedData( serial[key] as System.IO.Stream, update);
                }
            }
            catch (ApplicationException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// カテゴリを再作成します。
        /// </summary>
        private void CreateViewData()
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load( templateFile);

                System.Xml.XmlNodeList dataList = doc.GetElementsByTagName( TAG_DATA);

                // ビューデータテンプレートには、一つしかdataタグは存在しない。
                System.Xml.XmlNode node = dataList[0];


                // A missing backup attribute, or a value other than true or false in any letter
                // case, ends in the wrapped creation error.
                System.Xml.XmlAttribute attr = node.Attributes[ATTR_BACKUP];
                _backup = Boolean.Parse( attr.Value);

                System.Xml.XmlNodeList list = node.ChildNodes;
                for (int idx = 0; idx < list.Count; idx++)
                {
                    // Each child node becomes an item; errors from the ViewData constructor are
                    // ApplicationException and pass through unwrapped.
                    ViewData data = new ViewData( _category, list[idx]);

                    // Keys are compared after upper-casing, so "name" and "NAME" in one template
                    // are a double definition.
                    if (ContainsKey(data.Key))
                    {
                        throw new ApplicationException(String.Format(ERR_MSG_DOUBLE_DIFINITION, data.Key, templateFile));
                    }
                    this[data.Key] = data;
                }
            }
            catch (ApplicationException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new ApplicationException(String.Format(ERR_MSG_CREATE_VIEWDATA, templateFile), e);
            }
        }

        /// <summary>
        /// ビューデータテンプレートを再度読み込みます。
        /// </summary>
        public new void Clear()
        {
            // Declared with new, so only calls made through a ViewDataCategory reference rebuild
            // the items, and a call through Dictionary just empties it. The rebuilt items are new
            // objects with empty relation tables.
            base.Clear();
            CreateViewData();
        }

        /// <summary>
        /// テンプレートに対応しているかどうか判定します。
        /// false の場合は、テンプレートを使いまわしてビューデータを作成できません。
        /// </summary>
        public bool HasTemplate
        {
            get
            {
                if (RegistryUtility.IsEmptyKey(templateFile))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// ビューデータのリレーションを再作成します。
        /// </summary>
        public void CreateRelations()
        {
            try
            {
                if (RegistryUtility.IsEmptyKey(templateFile))
                {
                    return;
                }
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load( templateFile);

                System.Xml.XmlNodeList relations = doc.GetElementsByTagName(TAG_RELATIONS);
                // Zero or more than one relations element means no relations are built, with no
                // error.
                if (relations.Count != 1)
                {
                    return;
                }

                System.Xml.XmlNodeList relationList = relations.Item(0).ChildNodes;
                for (int idx = 0; idx < relationList.Count; idx++)
                {
                    // The first bad pair stops the loop, and pairs handled before it have already
                    // gone to the parent.
                    XmlNodeToRelation( relationList[idx]);
                }
            }
            catch (ApplicationException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format(ERR_MSG_CREATE_RELATION, templateFile), ex);
            }
        }

        private void XmlNodeToRelation( System.Xml.XmlNode node)
        {
            try
            {
                Hashtable attrs = RegistryUtility.XmlNodeToAttributes(node);
                String source = (attrs[ATTR_SOURCE] as String);
                String target = (attrs[ATTR_TARGET] as String);

                if (RegistryUtility.IsEmptyKey(source))
                {
                    throw new ApplicationException( String.Format( ERR_MSG_INVALID_SOURCE, templateFile));
                }
                if (RegistryUtility.IsEmptyKey(target))
                {
                    throw new ApplicationException(String.Format(ERR_MSG_INVALID_TARGET, templateFile));
                }

                // Both names are upper-cased to match item keys. For category "Edit" with source
                // "main.userName" and target "name", the handler receives "MAIN.USERNAME" and
                // "Edit.NAME", since the category part is not upper-cased.
                source = source.ToUpper();
                target = target.ToUpper();
                // Only the target is checked against this category; the source is passed on
                // unchecked.
                if (!this.ContainsKey(target))
                {
                    throw new ApplicationException(String.Format(ERR_MSG_NOT_FOUND_TARGET, target, templateFile));
                }

                relationHandler( source, _category + "." + target);
            }
            catch (Exception ex)
            {
                // Every failure, including the checks above, is wrapped again under the relation
                // message, so the specific cause is the inner exception.
                throw new ApplicationException(String.Format(ERR_MSG_CREATE_RELATION, templateFile), ex);
            }

        }

    }
}
