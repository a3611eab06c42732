/*
 * Shapes of error bodies the client can receive. ErrorResponseModel holds a code and message,
 * errors as a plain string, and captcha and token fields; ErrorResponseModel2 has the same code
 * and message with errors as a nested Errors object. ErrorResponseModelOther lists Error entries,
 * each with per-property Error2 messages. RoomDetailErrorResponseModel repeats the plain shape's
 * fields and adds a scheduled start time, a webinar flag and an errorsArray of Error2.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    public class ErrorResponseModel2
    {
        public int customCode { get; set; }
        public string message { get; set; }
        public Errors errors { get; set; }
    }

    public class ErrorResponseModel
    {
        public int customCode { get; set; }
        public string message { get; set; }
        public string errors { get; set; }
        public string captchaId { get; set; }
        public string captcha { get; set; }
        public string token { get; set; }

    }

    public class Errors
    {
        public int customCode { get; set; }
        public string message { get; set; }
        public string errors { get; set; }
    }

    public class ErrorResponseModelOther
    {
        public List<Error> errors { get; set; }
    }

    public class Error
    {
        public string msg { get; set; }
        public int code { get; set; }
        public List<Error2> error { get; set; }
    }

    public class Error2
    {
        public string property { get; set; }
        public string message { get; set; }
    }

    public class RoomDetailErrorResponseModel
    {
        public int customCode { get; set; }
        public string message { get; set; }
        public string errors { get; set; }
        public string captchaId { get; set; }
        public string captcha { get; set; }
        public string token { get; set; }
        public DateTime scheduledStartTime { get; set; }
        public bool isWebinar { get; set; }
        public List<Error2> errorsArray { get; set; }
    }
}
