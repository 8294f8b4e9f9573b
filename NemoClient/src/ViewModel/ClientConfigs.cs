/*
 * Client-side feature switches with their starting values: auto answer, call recovery and in-call
 * do-not-disturb are off; the whiteboard, showing call recovery and do-not-disturb while hosting
 * are on.
 */
using VellaLix.Module.RestAPI;
using System;

namespace NemoClient.ViewModel
{
    // 客户端程序内部的配置，不能通过xuan控制台控制
    public class ClientConfigs
    {
        public Boolean enableAutoAnswer = false;
        public Boolean enableNotDisturbIncall = false;
        public Boolean enableWhiteboard = true;
        public Boolean enableCallRecovery = false;
        public Boolean showCallRecovery = true;
        public Boolean enableNotDisturbInHosting = true;

        public ClientConfigs()
        {
        }
    }
}
