/*
 * Holds the result of a house model details request: an Image with its path and URL, the response
 * message, the parsed HouseModelDetails and a related game object. The constructor sets only the
 * listener, so every other property starts null.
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
//获取户型详情界面返回的数据
public class HouseModelDetailsEvent : EventBase
{
    public CommonListener saveLoadListener = null;

    public Image Img
    {
        get;
        set;
    }

    public string ImgPath
    {
        get;
        set;
    }

    public string ImgUrl
    { 
        get; 
        set; 
    }

    public ResMessages ResponseMsg
    {
        get;
        set;
    }

    public HouseModelDetails Details
    { 
        get; 
        set; 
    }

    public GameObject EventResourceObj
    {
        get;
        set;
    }

    public HouseModelDetailsEvent(CommonListener listen = null)
        : base()
    {
        this.saveLoadListener = listen;
    }
}
}
