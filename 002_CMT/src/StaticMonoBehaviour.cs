/*
 * Gives each subclass T one shared instance through Instance, which finds an existing T in the
 * scene or creates a GameObject carrying one. Awake lets the first T claim the slot and destroys
 * the GameObject of any later one. Once the application quits, Instance returns null instead of
 * creating an object.
 */
using UnityEngine;
 
 public abstract class StaticMonoBehaviour<T> : MonoBehaviour where T :StaticMonoBehaviour<T> {
     protected static bool _isQuit = false;
     public static bool isQuit {
         get {
             return _isQuit;
         }
     }
     protected static T _instance;
     
     public static T Instance{
         get
         {
             if(_instance == null){
                 if(_isQuit)
                     return null;
                 _instance = GameObject.FindObjectOfType(typeof(T)) as T;
                 if(_instance == null){
                     //アタッチされてない場合は自動的にGameObject作成
                     GameObject tmp = new GameObject(typeof(T).ToString());
                     tmp.AddComponent(typeof(T));
                     // AddComponent runs Awake on the new component, which stores it in _instance,
                     // so this recursive call returns it.
                     return Instance;
                 }
                 else
                     _instance.Awake ();
             }
             return _instance;
         }
     }
     
     
     protected virtual bool Awake(){
         if(_instance == null){
             _instance = this as T;
         }
         else if(this != _instance){
             Destroy (this.gameObject);
             return false;
         }
         return true;
     }
     
     protected virtual void Start(){
      
     }
 
     //アプリ終了時に_instanceにアクセスがあるとインスタンスが再作成されるので、
     //フラグを立ててインスタンス再生成を防止する
     protected virtual void OnApplicationQuit(){
         _isQuit = true;
     }
 
     //MonoBehaviour作ってInstanceを呼び出す自動生成関数
     public static T Instantiate(){
         return Instance as T;
     }
 }
