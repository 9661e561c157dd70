/*
 * Plain data holders with no behavior. One is a resource record with id, name, size, type, order
 * and bundle fields. Another pairs a float length with a list of note entries, and each note holds
 * a float time and two integer codes.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 文件类
/// </summary>
public class FileEntity
{
    public String RES_ID { get; set; }
    public String RES_NAME { get; set; }
    public double RES_SIZE { get; set; }
    public String RES_TYPE { get; set; }
    public int RES_ORDER { get; set; }
    public String AB_NAME { get; set; }
    public String AB_TYPE { get; set; }
    public int IS_GAME { get; set; }
}

/// <summary>
/// 练习总时长，与点击按钮时请求地址
/// </summary>
public class LXEntity
{
    public float _timeLength;
    public List<ConfigEntity> _configs;

}

/// <summary>
/// 练习的音符：出现时间、对应的琴键与状态
/// </summary>
public class ConfigEntity
{
    public float _time;
    public int _key;
    public int _state;
}
