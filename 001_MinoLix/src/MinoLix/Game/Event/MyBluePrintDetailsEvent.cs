/*
 * Holds a response message, a related game object and the parsed MyBluePrintDetails for a
 * blueprint details request. The constructor stores only the optional listener, leaving the other
 * properties null.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
//获取我的户型详情界面返回的数据
public class MyBluePrintDetailsEvent : EventBase
{
    public CommonListener saveLoadListener = null;

    public ResMessages ResponseMsg
    {
        get;
        set;
    }

    public GameObject EventResourceObj
    { 
        get; 
        set; 
    }

    public MyBluePrintDetails BluePrintDetails
	{ 
		get; 
		set; 
	}

    public MyBluePrintDetailsEvent(CommonListener listen = null)
        : base()
    {
        this.saveLoadListener = listen;
    }

}
}
