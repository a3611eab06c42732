/*
 * Declares the callback signature for the outcome of a join request.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AutoMapper;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.MediaEngine.Conference;
using DorriVo.Services;
using NORVITRO.Core;
using NORVITRO.CustomControls;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference;
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.Views;
namespace NORVITRO.ViewModels
{
    /// <summary>
    /// Handlers get the success flag, the room key, whether it came from a URL, an extension string
    /// and a DateTime named hitTime.
    /// </summary>
    public delegate void JoinRequestCompleted(bool success, string roomKey, bool isUrl, string extension, DateTime hitTime);
}
