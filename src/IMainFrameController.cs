using System;
using System.Collections;
using System.Collections.Generic;
using MIVELIA.DrView.BFW.Mainframe.Core.Event;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// コンテナ位置
    /// </summary>
    public enum ContainerPosition
    {
        /// <summary>
        /// Top
        /// </summary>
        Top = 0,

        /// <summary>
        /// Bottom
        /// </summary>
        Bottom = 1,

        /// <summary>
        /// Left
        /// </summary>
        Left = 2,

        /// <summary>
        /// Right
        /// </summary>
        Right = 3,

        /// <summary>
        /// Center
        /// </summary>
        Center = 4,
    }

    /// <summary>
    /// 画面レイアウトを制御する処理を実装するインタファースです。
    /// </summary>
    public interface IMainFrameController
    {
        #region メソッド

        /// <summary>
        /// 指定されたレイアウトパターンを画面レイアウトとして登録します。
        /// </summary>
        /// <param name="panelLayoutName">登録パターン名</param>
        /// <param name="panelLayouts">レイアウト定義</param>
        void RegistLayout(string panelLayoutName, string[][] panelLayouts);

        /// <summary>
        /// 指定されたレイアウトパターンを画面に反映します。
        /// </summary>
        /// <param name="panelLayoutName">登録パターン名</param>
        /// <param name="perspectives">対象や追加するパース</param>
        /// <param name="apply">追加するかどうか</param>
        void CallLayout(string panelLayoutName, string[][] perspectives, bool[] apply);

        /// <summary>
        /// 指定されたパネルを表示領域に追加
        /// </summary>
        /// <param name="subpanelName">サブパネル名</param>
        /// <param name="position">表示位置</param>
        /// <param name="index">Centerまたは同列に配置されているなかのどの位置に配置するか</param>
        void AddSubpanel(string subpanelName, ContainerPosition position, int index);

        /// <summary>
        /// 指定されたパネルを表示領域から削除
        /// </summary>
        /// <param name="subpanelName">サブパネル名</param>
        /// <param name="position">表示位置</param>
        void RemoveSubpanel(string subpanelName, ContainerPosition position);

        /// <summary>
        /// 表示領域の表示/非表示ステータスを変更する
        /// </summary>
        /// <param name="position">変更する場所</param>
        /// <param name="show">表示にするフラグ</param>
        void ShowContainerpanel(ContainerPosition position, bool show);

        /// <summary>
        /// サブパネルの表示/非表示ステータスを変更する
        /// </summary>
        /// <param name="position">変更する場所</param>
        /// <param name="subpanelName">変更する対象</param>
        /// <param name="show">表示にするフラグ</param>
        /// 
        void ShowSubpanel(ContainerPosition position, string subpanelName, bool show);

        /// <summary>
        /// 指定したポジションにレイアウトを反映する
        /// </summary>
        /// <param name="name">任意に設定されたレイアウト情報の名前</param>
        /// <param name="positions">対象</param>
        void ApplyPanelLayout(string name, params ContainerPosition[] positions);

        /// <summary>
        /// 現在の画面レイアウトを保存します。
        /// </summary>
        /// <param name="name">保存する条件名</param>
        /// <param name="panelLayout">保存するパネルレイアウト</param>
        void SavePanelLayout(string name, Dictionary<ContainerPosition, List<string>> panelLayout);

        /// <summary>
        /// 現在の表示情報を取得する
        /// </summary>
        /// <returns>画面レイアウト</returns>
        Registry GetCurrentPanelLayout();

        /// <summary>
        /// 指定されたIDのテーマを取得して適用します。
        /// </summary>
        /// <param name="themeID">取得するテーマのID</param>
        void ChangeCurrentTheme(string themeID);

        /// <summary>
        /// 業務共通システムの既定の状態にレイアウトを戻します。
        /// </summary>
        void SetDefaultTheme();

        /// <summary>
        ///  利用者の状態にレイアウトを変更します。
        /// </summary>
        void SetUserTheme();

        /// <summary>
        /// 現在のテーマのIDを返却します。
        /// </summary>
        /// <returns></returns>
        string GetCurrentThemeID();

        /// <summary>
        /// 現在のレイアウトを利用者環境Registryに保存する
        /// </summary>
        void SaveCurrentLayoutToUserRegistry();

        /// <summary>
        /// 現在のテーマのIDを利用者環境Registryに保存する
        /// </summary>
        void SaveCurrentThemeIDToUserRegistry();

        /// <summary>
        /// サーバーに利用者のレイアウトを保存します。
        /// </summary>
        /// <returns>処理結果</returns>
        Hashtable SaveUserConfigurationToServer();

        /// <summary>
        /// サーバーに表示端末のレイアウトを保存します。
        /// </summary>
        /// <returns>処理結果</returns>
        Hashtable SaveTerminalConfigurationToServer();

        /// <summary>
        /// 利用者環境Registryにカスタマイズ情報を設定する
        /// </summary>
        /// <param name="customizeData">カスタマイズ情報</param>
        void SetConfigurationToUserRegistry(Registry customizeData);

        /// <summary>
        /// 利用者環境Registryからカスタマイズ情報を取得する
        /// </summary>
        /// <returns>画面情報</returns>
        Registry GetConfigurationFromUserRegistry();

        /// <summary>
        /// 現在のレイアウトをRegistryに保存する
        /// </summary>
        /// <returns>レイアウトデータ</returns>
        Registry GetCurrentLayoutData();

        /// <summary>
        /// レイアウトデータに沿ったレイアウトを作成する
        /// </summary>
        /// <param name="layoutData">レイアウトデータ</param>
        void SetCurrentLayoutData(Registry layoutData);

        /// <summary>
        /// スクリーン情報を保存する
        /// </summary>
        void SaveScreenInfo();

        /// <summary>
        ///　アプリケーションを終了する
        /// </summary>
        void Close();

        #region プロセス系

        /// <summary>
        /// オプショナルプロセスを開始する
        /// </summary>
        void StartProcesses();

        /// <summary>
        /// オプショナルプロセスを終了させる
        /// </summary>
        void StopProcesses();

        /// <summary>
        /// WPFのディスパッチャを利用して、別アプリケーションスレッドにて指定メソッドを実行します。
        /// 多くの操作は非同期で動きますが、Invokeを伴う場合のメソッド呼び出しには対応しないので、
        /// そうしたい場合の非同期操作はこのメソッドにて行ってください。
        /// </summary>
        /// <param name="proc">動かしたい処理のメソッドのポインタ</param>
        /// <returns>処理する場合は非null、処理できない場合はnull</returns>
        object InvokeLater(Delegate proc);

        #endregion

        #endregion

    }
}
