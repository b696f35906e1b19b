using System.Collections.Generic;

namespace Gauntlet
{
    /// <summary>
    /// デバッグコマンドの実行処理の実体です。
    /// </summary>
    /// <param name="host">実行要求を行ったデバッグコマンド・ホスト</param>
    /// <param name="command">実行すべきコマンド デリゲートの登録に使用した名前と同一です。</param>
    /// <param name="arguments">コマンドの付加情報</param>
    public delegate void DebugCommandExecute(IDebugCommandHost host, string command, IList<string> arguments);

    /// <summary>
    /// デバッグコマンドの実行者です。
    /// </summary>
    public interface IDebugCommandExecutioner
    {
        /// <summary>
        /// コマンドの実行を要求します。
        /// </summary>
        /// <param name="command">実行を要求するコマンド</param>
        void ExecuteCommand(string command);
    }

    /// <summary>
    /// デバッグ・エコー・メッセージの種別を表す列挙型です。
    /// </summary>
    public enum DebugCommandMessage
    {
        Standard = 1,
        Error = 2,
        Warning = 3,
    }

    /// <summary>
    /// デバッグコマンド・ホストのサービスを、デバッグ・エコー・メッセージを受信したい相手に提供する機能です。
    /// </summary>
    public interface IDebugEchoListner
    {
        /// <summary>
        /// メッセージを受信します。
        /// </summary>
        /// <param name="messageType">メッセージ種別</param>
        /// <param name="text">メッセージ</param>
        void Echo(DebugCommandMessage messageType, string text);
    }

    /// <summary>
    /// デバッグコマンドに対応したテキストを、実行するアプリケーション側に提供する機能です。
    /// </summary>
    public interface IDebugCommandHost : IDebugEchoListner, IDebugCommandExecutioner
    {
        /// <summary>
        /// デバッグメニュー情報を登録します。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="description">コマンドの説明</param>
        /// <param name="callback">実行ハンドラを割あてる場合に指定</param>
        void RegisterCommand(string command, string description, DebugCommandExecute callback);

        /// <summary>
        /// コマンドの登録を解除します。
        /// </summary>
        /// <param name="command">コマンドの名前</param>
        void UnregisterCommand(string command);

        /// <summary>
        /// 標準メッセージを出力します。
        /// </summary>
        /// <param name="text">メッセージ</param>
        void Echo(string text);

        /// <summary>
        /// 警告メッセージを出力します。
        /// </summary>
        /// <param name="text">メッセージ</param>
        void EchoWarning(string text);

        /// <summary>
        /// エラーメッセージを出力します。
        /// </summary>
        /// <param name="text">メッセージ</param>
        void EchoError(string text);

        /// <summary>
        /// デバッグ・エコー・メッセージを受けるリスナを登録します。
        /// </summary>
        /// <param name="listner">リスナ</param>
        void RegisterEchoListner(IDebugEchoListner listner);

        /// <summary>
        /// デバッグ・エコー・メッセージを受けてリスナの登録を解除します。
        /// </summary>
        /// <param name="listner">リスナ</param>
        void UnregisterEchoListner(IDebugEchoListner listner);

        /// <summary>
        /// デバッグコマンド読み取りフォーカスを移行します。
        /// </summary>
        /// <param name="executioner">遷移先実行者</param>
        void PushExecutioner(IDebugCommandExecutioner executioner);

        /// <summary>
        /// デバッグコマンド読み取りフォーカスを元の実行者に戻します。
        /// </summary>
        void PopExecutioner();
    }
}
