using System.Collections.Generic;
using Services;
using Xunit;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Tests.Core
{
    public class CmdTests : System.IDisposable
    {
        // The game server's answers, each handed to the next message that a command sends.
        class Answering : TelbeToOffline
        {
            public readonly Queue<string> answers = new Queue<string>();

            public override CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
            {
                var message = new Answer(requestBody);
                message.Give(answers.Dequeue());
                return message;
            }
        }

        class Answer : CustomGameServerMessageMessage
        {
            public Answer(string body) : base(body, "cgs") { }

            public void Give(string payload)
            {
                OnTelbetoResponse(new CustomGameServerMessageResponse { payload = payload, status = TelbetoResponseStatus.SUCCESS, passthrough = request.passthrough });
            }
        }

        readonly TelbeTo offline;

        public CmdTests()
        {
            Started.Program();
            offline = Env.telbeto;
        }

        public void Dispose()
        {
            Env.telbeto = offline;
            Env.props.SauronsEye = false;
            Started.Stop();
        }

        // The command answered, then the state that the server loads back.
        static Cmd_equipItem Checked(Answering server, GameState loaded)
        {
            server.answers.Enqueue("{\"result\":\"OK\"}");
            server.answers.Enqueue(JSONCodec.Encode(new Cmd_load.Response { data = loaded }, false));
            var cmd = new Cmd_equipItem(new Cmd_equipItem.Request.Parameters { itemId = "weapon_sniper_starter" });
            cmd.Send();
            cmd.Update(); // the answer: the state is loaded back
            cmd.Update(); // the loaded state
            return cmd;
        }

        // With the state check on, a command that the server answers is compared with the state that
        // the server loads back: where they are the same, the command succeeds with its response
        // built; where they differ, it fails as unsynced.
        [Fact]
        public void ACheckedCommandEndsByTheStateThatTheServerLoadsBack()
        {
            Env.props.SauronsEye = true;
            var server = new Answering();
            Env.telbeto = server;
            Cmd cmd = Checked(server, Env.play.CloneState());
            Assert.Equal(CmdState.ReceivedResponse, cmd.state);
            Assert.Equal("OK", ((Cmd_equipItem.Response)cmd.GetResponse()).result);

            GameState other = Env.play.CloneState();
            other.AP += 1;
            cmd = Checked(server, other);
            Assert.Equal(CmdState.Failed, cmd.state);
            Assert.Equal(ErrorType.RESOLVE_CONFLICT_ERROR, cmd.telbetoCGSMessage.response.errorType);
        }
    }
}
