/*
 * Holds one typed value declared in a view data template and pushes each change of it to related
 * items. ReadContentTag builds the item from an XML element: an upper-cased key, a type named by
 * the class and assembly attributes, and a default value. Assigning Value checks the type, moves
 * the PropertyChanged subscription and calls each registered handler with the new value.
 * AddRelation stores those handlers, each being another item's SetValue, so a change can travel
 * along a chain of items. GetSerilizedData and SetSerializedData move the value through
 * RegistryUtility streams under the same type rule.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>ビューデータ変更イベント
    /// 変更元ビューデータが変更された旨をセットする為に使用する。
    /// </summary>
    /// <param name="value">変更された値</param>
    public delegate void ViewDataChangedEventHandler(object value);

    /// <summary>ビューデータ[ViewData.cs]
    /// ビューデータとは、ビューレイヤーで使用されているパラメータです。
    /// ビューレイヤーのビューデータテンプレートにて記載された情報を保持しています。
    /// </summary>
    public class ViewData
    {
        #region 定数定義
        /// <summary>
        /// Attribute names read from the contents element in ReadContentTag; a class attribute
        /// equal to "string" selects the string type with no assembly lookup.
        /// </summary>
        private const String ATTR_KEY = "key";
        private const String ATTR_CLASS = "class";
        private const String ATTR_ASSEMBLY = "assembly";
        private const String ATTR_CLASS_STRING = "string";

        private const String ERR_MSG_ATTR_KEY = "ビューデータテンプレートのcontentsタグのkey属性が不正です。";
        private const String ERR_MSG_ATTR_CLASS = "ビューデータテンプレートのcontentsタグのclass属性が不正です。";
        private const String ERR_MSG_CREATE_VIEWDATA = "ビューデータの生成に失敗しました。";
        private const String ERR_MSG_DIFFERENT_TYPE = "更新データの型がビューデータの型と異なります。";
        private const String ERR_MSG_UPDATE_VIEWDATA = "ビューデータの更新に失敗しました。";
        private const String ERR_MSG_DESERIALIZE = "シリアライズデータのデシリアライズ化に失敗しました。";
        private const String ERR_MSG_INVALID_SERIALIZED_DATA = "シリアライズデータとビューデータの型が異なっています。";
        private const String ERR_MSG_SERIALIZE = "ビューデータのシリアライズ化に失敗しました";
        private const String ERR_MSG_DOUBLE_DIFINITON_RELATION = "参照先[{0}]と参照元[{1}]の関係が二重定義されています。";
        private const String ERR_MSG_DIFFERENT_RELATION = "参照先[{0}]と参照元[{1}]の型が異なっています。";

        #endregion

        /// <summary>
        /// ビューデータ値
        /// </summary>
        private Object _value;

        /// <summary>
        /// ビューデータ型
        /// </summary>
        private  Type _type = RegistryUtility.CLASS_TYPE_OBJECT;

        /// <summary>
        /// ビューデータキー
        /// </summary>
        private  String _key = String.Empty;

        /// <summary>
        /// Category name given at construction; it only forms the prefix of ToString, as in
        /// "Edit.USERNAME".
        /// </summary>
        private  String category = String.Empty;

        /// <summary>
        /// ビューデータリレーション
        /// </summary>
        private Dictionary<String,ViewDataChangedEventHandler> relations = new Dictionary<String,ViewDataChangedEventHandler>();


		/// <summary>
		/// デフォルトコンストラクタです。クエリー情報として利用されます。
		/// </summary>
		public ViewData()
		{
		}

        /// <summary>
        /// ビューデータを生成します。
        /// </summary>
        /// <param name="category">カテゴリ名</param>
        /// <param name="node">ビュテンプレートデータ要素</param>
        /// <returns></returns>
        public ViewData( String category, System.Xml.XmlNode node)
        {
            this.category = category;
            ReadContentTag(node);
        }

        /// <summary>
        /// ビューデータ値プロパティです。値変更時に、設定されているリレーション先のビューデータも変更されます。
        /// </summary>
        public Object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Every exception raised below, including the type mismatch, leaves the setter
                // wrapped in an ApplicationException with the update message, so the real cause is
                // the inner exception.
                try
                {
                    // 変更しようとしている値がnull である場合nullを設定して終了
                    if (value == null)
                    {
                        // Clearing to null does not notify related values; the old value stops
                        // reporting its changes to this item.
                        if (_value != null)
                        {
                            if (_value is INotifyPropertyChanged)
                            {
                                ((INotifyPropertyChanged)_value).PropertyChanged -= notify_PropertyChanged;
                            }
                            _value = null;
                        }
                        return;
                    }
                    // The runtime type must equal the declared type exactly, so a derived class is
                    // rejected; only an item declared as RegistryUtility.CLASS_TYPE_OBJECT takes
                    // any value. For a string item, "abc" passes and a boxed 5 throws.
                    if (!_type.Equals(value.GetType()) && !_type.Equals(RegistryUtility.CLASS_TYPE_OBJECT))
                    {
                        throw new ApplicationException(ERR_MSG_DIFFERENT_TYPE);
                    }


                    // 現在の値と同じだったら終了
                    if (_value == value)
                    {
                        // Both operands are typed as Object, so this compares references: a boxed
                        // number is a new object on each assignment, and an equal string held in
                        // another instance still counts as a change. It also ends cycles, since an
                        // item handed back its own current reference stops here.
                        return;
                    }

                    // 値を変更する
                    // The replaced value stops reporting its changes to this item.
                    if (_value is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)_value).PropertyChanged -= notify_PropertyChanged;
                    }
                    // The value is stored before any handler runs, so a handler that reads this
                    // item, directly or through a cycle, already sees the new value.
                    _value = value;


                    // 通知先に通知する
                    foreach (ViewDataChangedEventHandler changed in relations.Values)
                    {
                        // Handlers run in dictionary order; an exception from one stops the loop
                        // after this item has taken the new value but before it subscribes to the
                        // new value's PropertyChanged.
                        changed(_value);
                    }

                    // The handler is added on every new value and removed again when it is
                    // replaced by another value.
                    if (value is INotifyPropertyChanged)
                    {
                        INotifyPropertyChanged notify = value as INotifyPropertyChanged;
                        notify.PropertyChanged += new PropertyChangedEventHandler(notify_PropertyChanged);
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ERR_MSG_UPDATE_VIEWDATA, ex);
                }
            }
        }

        /// <summary>
        /// ビューデータを値を設定します。リレーション設定に呼ばれます。
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(object value)
        {
            Value = value;
        }

        /// <summary>
        /// ビューデータの型
        /// </summary>
        public Type ViewDataType
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// キー
        /// </summary>
        public String Key
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// デシリアライズデータを設定します。
        /// </summary>
        /// <param name="source"></param>
        /// <param name="update"></param>
        public void SetSerializedData( Stream source, bool update)
        {
            try
            {
                Object value = RegistryUtility.Deserialize(source);

                // Repeats the setter's exact type rule so a mismatch is reported even when update
                // is false, in which case the data is only checked and the current value stays.
                if (!_type.Equals(value.GetType()) && !_type.Equals(RegistryUtility.CLASS_TYPE_OBJECT))
                {
                    throw new ApplicationException(ERR_MSG_INVALID_SERIALIZED_DATA);
                }
                if (update)
                {
                    Value = value;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ERR_MSG_DESERIALIZE, ex);
            }
        }

        /// <summary>
        /// シリアライズされたビューデータを返却します。
        /// </summary>
        /// <returns></returns>
        public Stream GetSerilizedData()
        {
            try
            {
                 Object value = _value;
                 if (value == null)
                 {
                     // The string type may have no parameterless constructor, so a null string is
                     // stored as an empty string, and a null array as an empty array. Other
                     // declared types need one.
                     if (_type.Equals( RegistryUtility.CLASS_TYPE_STRING))
                     {
                         value = String.Empty;
                     }
                     else
                     {
                         value = RegistryUtility.CreateInstance(_type);
                     }
                 }
                 return RegistryUtility.Serialize(value);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ERR_MSG_SERIALIZE, ex);
            }
        }

        /// <summary>
        /// リレーション情報を追加します。
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public void AddRelation( ViewData target)
        {
            // Relations are keyed by the target's key alone, so two targets with the same key,
            // even from different categories, count as a double definition.
            if (relations.ContainsKey(target.Key))
            {
                throw new ApplicationException(String.Format(ERR_MSG_DOUBLE_DIFINITON_RELATION, ToString(), target));
            }
            // The declared types must be identical; an object-typed item can only relate to
            // another object-typed item.
            if (!_type.Equals(target.ViewDataType))
            {
                throw new ApplicationException(String.Format(ERR_MSG_DIFFERENT_RELATION, ToString(), target));
            }
            // Stores the target's SetValue, so each later change of this item's value is passed on
            // to the target item.
            relations[target.Key] = new ViewDataChangedEventHandler(target.SetValue);
        }

        /// <summary>
        /// ビューデータを以下の形式で定義されたコンテンツ要素を引数とし、ビューデータを生成します。
        /// <data>
        ///     <VGRegister key="" class="" assembly=""/>
        /// </data>
        /// key属性は、[カテゴリ名]+"."+key値で一意になる。
        /// class属性は、ビューデータのオブジェクト型である。
        /// assembly属性は、ビューデータのオブジェクト型が存在するアセンブリ名である。
        /// </summary>
        /// <param name="node">[コンテンツタグ]</param>
        /// <returns></returns>
        private void ReadContentTag(System.Xml.XmlNode node)
        {
            try
            {
                Hashtable attrs = RegistryUtility.XmlNodeToAttributes(node);


                _key = attrs[ATTR_KEY] as String;
                if (RegistryUtility.IsEmptyKey(_key))
                {
                    throw new ApplicationException(ERR_MSG_ATTR_KEY);
                }
                // Keys are upper-cased, so "userName" is stored as "USERNAME"; the category relies
                // on this form for duplicate checks and relation lookups.
                _key = _key.ToUpper();

                String type = attrs[ATTR_CLASS] as String;
                if (RegistryUtility.IsEmptyKey(type))
                {
                    throw new ApplicationException(ERR_MSG_ATTR_CLASS);
                }

                // The comparison is case-sensitive: only "string" takes this path and returns
                // before the assembly and PropertyChanged steps, while "String" goes through
                // Type.GetType.
                if (type.Equals( ATTR_CLASS_STRING))
                {
                    _value = String.Empty;
                    _type = RegistryUtility.CLASS_TYPE_STRING;
                    return;
                }

                String assemblyName = attrs[ATTR_ASSEMBLY] as String;

                if (RegistryUtility.IsEmptyKey(assemblyName))
                {
                    // Without an assembly attribute the class is resolved by Type.GetType, which
                    // needs an assembly-qualified name unless the type lives in the calling
                    // assembly or the core library.
                    _type = Type.GetType(type);
                }
                else
                {
                    // Otherwise the assembly attribute serves as a path for Assembly.LoadFrom and
                    // the class is looked up in it by full name.
                    Assembly assembly = Assembly.LoadFrom(assemblyName);
                    _type = assembly.GetType(type);
                }
                // Every declared type other than an array, which starts empty, must have a public
                // parameterless constructor, since its default value is created here.
                _value = RegistryUtility.CreateInstance(_type);


                // The default value is subscribed like any later value, so changes inside it reach
                // related items from the start.
                if (_value is INotifyPropertyChanged)
                {
                    INotifyPropertyChanged notify = _value as INotifyPropertyChanged;
                    notify.PropertyChanged += new PropertyChangedEventHandler(notify_PropertyChanged);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(ERR_MSG_CREATE_VIEWDATA, e);
            }
        }


        /// <summary>
        /// ビューデータに登録されているオブジェクトから変更通知が発生したときに呼ばれる。
        /// リレーションに登録されているビューデータすべてに対して、変更を通知する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notify_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the stored value, not the sender; a related item already holding this same
            // reference returns early in its setter, so an in-place change does not travel past
            // it.
            foreach (ViewDataChangedEventHandler changed in relations.Values)
            {
                changed(_value);
            }
        }

        /// <summary>
        /// このインスタンスをStringオブジェクトに変換します。
        /// </summary>
        /// <returns>String型に変換したインスタンス</returns>
        public override string ToString()
        {
            // Gives "category.KEY", for example "Edit.USERNAME", which the relation error messages
            // use.
            return category + "." + _key;
        }
    }
}
