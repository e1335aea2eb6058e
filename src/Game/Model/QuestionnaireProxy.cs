/*
 * Keeps questionnaire data for one persistent Unity object and fills it from the questions API.
 * The calls depend on order. LoadQuestionnaireMasters fills the master list.
 * LoadCurrentQuestionnaireState then splits those masters into the current question and earlier
 * ones. LoadPreQuestionStates attaches results to the earlier ones. Voting and the hometown and
 * friend loaders all write into the current question, so they need the state load to have finished
 * first. Each loader fires its callback only from its success handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Game.Common.Definitions;
using Game.VO;
using Game.Common;
using UnityEngine;

namespace Game.Model
{
    public class QuestionnaireProxy : MyMonoBehaviour
    {
        /// <summary>
        /// Only logs when a second instance is created; it does not stop one from being created.
        /// </summary>
        protected QuestionnaireProxy()
        {
            if (QuestionnaireProxy.s_instance != null)
            {
                this.DebugLog("QuestionnaireProxy is singleton.");
            }
        }

        /// <summary>
        /// Lazily creates a hidden GameObject that carries the component and survives scene loads.
        /// Awake runs during AddComponent, so the loader and master proxy are set before the
        /// instance is returned.
        /// </summary>
        public static QuestionnaireProxy GetInstance
        {
            get
            {
                if (QuestionnaireProxy.s_instance == null)
                {
                    QuestionnaireProxy.s_parent = new GameObject("QuestionnaireProxy");
                    QuestionnaireProxy.s_instance = QuestionnaireProxy.s_parent.AddComponent<QuestionnaireProxy>();
                    UnityEngine.Object.DontDestroyOnLoad(QuestionnaireProxy.s_parent);
                }
                return QuestionnaireProxy.s_instance;
            }
        }

        /// <summary>
        /// Destroys the host object, which also destroys the component attached to it.
        /// </summary>
        public static void Dispose()
        {
            UnityEngine.Object.Destroy(QuestionnaireProxy.s_parent);
        }

        private void Awake()
        {
            this.m_loader = ApiLoader.GetInstance();
            this.m_masterProxy = RootProxy.GetInstance.GetMasterProxy();
        }

        public QuestionnaireVO GetQuestionnaireVO()
        {
            return this.m_currentQuestion;
        }

        public List<QuestionnaireVO> GetPreQuestions()
        {
            return this.m_preQuestions;
        }

        /// <summary>
        /// Reads the second master in load order, so it needs at least two masters loaded. With
        /// fewer it throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetYesterdayCode()
        {
            return this.m_questionMasters[1].GetCode();
        }

        /// <summary>
        /// Linear search by code. It returns the first match, or null when no earlier question has
        /// that code.
        /// </summary>
        public QuestionnaireVO GetPreQuestion(string code)
        {
            foreach (QuestionnaireVO questionnaireVO in this.m_preQuestions)
            {
                if (questionnaireVO.GetCode() == code)
                {
                    return questionnaireVO;
                }
            }
            return null;
        }

        /// <summary>
        /// The list is cleared before the request goes out, so it stays empty until the response
        /// arrives, and stays empty if the request fails.
        /// </summary>
        public void LoadQuestionnaireMasters(MyMonoBehaviour.Callback callback)
        {
            this.m_questionMasters.Clear();
            this.m_loader.Load("/api/questions/masters", delegate (byte[] bytes)
            {
                QuestionnaireMasterVO.Data[] array;
                array = BaseProxy.ParseVO<QuestionnaireMasterVO.Data[]>(bytes, false);
                foreach (QuestionnaireMasterVO.Data data in array)
                {
                    // Every master is expected to carry at least two answers. Each answer gets a
                    // back-reference to its parent master once the master exists.
                    QuestionnaireAnswerMasterVO questionnaireAnswerMasterVO = new QuestionnaireAnswerMasterVO(data.answers[0]);
                    QuestionnaireAnswerMasterVO questionnaireAnswerMasterVO2 = new QuestionnaireAnswerMasterVO(data.answers[1]);
                    QuestionnaireMasterVO questionnaireMasterVO = new QuestionnaireMasterVO(data, questionnaireAnswerMasterVO, questionnaireAnswerMasterVO2);
                    questionnaireAnswerMasterVO.SetParent(questionnaireMasterVO);
                    questionnaireAnswerMasterVO2.SetParent(questionnaireMasterVO);
                    this.m_questionMasters.Add(questionnaireMasterVO);
                }
                if (callback != null)
                {
                    callback();
                }
            }, null, 0L);
        }

        /// <summary>
        /// Needs the masters loaded first. The master whose code matches the state becomes the
        /// current question and every other master becomes an earlier question.
        /// </summary>
        public void LoadCurrentQuestionnaireState(MyMonoBehaviour.Callback callback)
        {
            this.m_preQuestions.Clear();
            this.m_loader.Load("/api/questions/state", delegate (byte[] bytes)
            {
                QuestionnaireStateVO.Data data;
                data = BaseProxy.ParseVO<QuestionnaireStateVO.Data>(bytes, false);
                QuestionnaireStateVO questionnaireStateVO = new QuestionnaireStateVO(data);
                QuestionnaireRecommendItemVO recommend = new QuestionnaireRecommendItemVO(data.event_result);
                questionnaireStateVO.SetRecommend(recommend);
                foreach (QuestionnaireMasterVO questionnaireMasterVO in this.m_questionMasters)
                {
                    if (questionnaireMasterVO.GetCode() == questionnaireStateVO.GetCode())
                    {
                        // If several masters share the state's code, the last one wins. If none
                        // matches, m_currentQuestion keeps its previous value.
                        this.m_currentQuestion = new QuestionnaireVO(questionnaireMasterVO);
                        this.m_currentQuestion.SetState(questionnaireStateVO);
                    }
                    else
                    {
                        this.m_preQuestions.Add(new QuestionnaireVO(questionnaireMasterVO));
                    }
                }
                if (callback != null)
                {
                    callback();
                }
            }, null, 0L);
        }

        /// <summary>
        /// Each result is matched to an earlier question by code and stops at the first hit.
        /// Results with no matching question are dropped.
        /// </summary>
        public void LoadPreQuestionStates(MyMonoBehaviour.Callback callback)
        {
            this.m_loader.Load("/api/questions/results", delegate (byte[] bytes)
            {
                QuestionnaireStateVO.Data[] array;
                array = BaseProxy.ParseVO<QuestionnaireStateVO.Data[]>(bytes, false);
                foreach (QuestionnaireStateVO.Data data in array)
                {
                    QuestionnaireStateVO questionnaireStateVO = new QuestionnaireStateVO(data);
                    foreach (QuestionnaireVO questionnaireVO in this.m_preQuestions)
                    {
                        if (questionnaireStateVO.GetCode() == questionnaireVO.GetCode())
                        {
                            questionnaireVO.SetState(questionnaireStateVO);
                            break;
                        }
                    }
                }
                if (callback != null)
                {
                    callback();
                }
            }, null, 0L);
        }

        /// <summary>
        /// Sends the answer's question code and answer index. Only an accepted reply stores the
        /// reward and records the chosen index on the current question's state.
        /// </summary>
        public void VoteQuestionnaire(QuestionnaireAnswerMasterVO answer, MyMonoBehaviour.Callback callback)
        {
            Hashtable param = new Hashtable();
            param["code"] = answer.GetCode();
            param["answer"] = answer.GetAnswerIndex();
            this.m_loader.Load("/api/questions/answer", param, delegate (byte[] bytes)
            {
                QuestionnaireRewardVO.Data data;
                data = BaseProxy.ParseVO<QuestionnaireRewardVO.Data>(bytes, false);
                QuestionnaireRewardVO questionnaireRewardVO = new QuestionnaireRewardVO(data);
                if (questionnaireRewardVO != null && questionnaireRewardVO.IsAccept())
                {
                    this.m_currentQuestion.SetReward(questionnaireRewardVO);
                    QuestionnaireStateVO state = this.m_currentQuestion.GetState();
                    state.SetMyAnswer(answer.GetAnswerIndex());
                }
                // The callback runs whether or not the vote was accepted, so callers must inspect
                // the reward to tell the cases apart.
                if (callback != null)
                {
                    callback();
                }
            }, null, 0L, false);
        }

        /// <summary>
        /// Writes the hometown list into the current question, so LoadCurrentQuestionnaireState
        /// must have set one.
        /// </summary>
        public void LoadHometownAnswers(MyMonoBehaviour.Callback callback)
        {
            this.m_loader.Load("/api/questions/hometowns", delegate (byte[] bytes)
            {
                QuestionnaireHometownVO.Data[] array;
                array = BaseProxy.ParseVO<QuestionnaireHometownVO.Data[]>(bytes, false);
                Dictionary<int, LocationCodeMasterVO> locationCodeMasters;
                locationCodeMasters = this.m_masterProxy.GetLocationCodeMasters();
                List<QuestionnaireHometownVO> list;
                list = new List<QuestionnaireHometownVO>();
                foreach (QuestionnaireHometownVO.Data data in array)
                {
                    LocationCodeMasterVO locationCodeMasterVO;
                    // An unknown hometown code leaves the master null. The entry is still added,
                    // just without location data.
                    locationCodeMasters.TryGetValue(data.hometown, out locationCodeMasterVO);
                    QuestionnaireHometownVO item = new QuestionnaireHometownVO(data, locationCodeMasterVO);
                    list.Add(item);
                }
                this.m_currentQuestion.SetHometowns(list);
                if (callback != null)
                {
                    callback();
                }
            }, null, 0L);
        }

        /// <summary>
        /// Replaces the current question's friend list on success, so it also needs a current
        /// question to be set.
        /// </summary>
        public void LoadFriendAnswers(MyMonoBehaviour.Callback callback)
        {
            Hashtable param;
            param = new Hashtable();
            param["friends"] = string.Empty;
            this.m_loader.Load("/api/questions/friends", param, delegate (byte[] bytes)
            {
                QuestionnaireFriendVO.ResponseData responseData;
                responseData = new QuestionnaireFriendVO.ResponseData();
                responseData.code = this.m_currentQuestion.GetCode();
                responseData.friends = new QuestionnaireFriendVO.Data[50];
                for (int i = 0; i < responseData.friends.Length; i++)
                {
                    QuestionnaireFriendVO.Data data;
                    data = new QuestionnaireFriendVO.Data();
                    data.friend_id = i + 1;
                    data.answer = ((UnityEngine.Random.Range(0, 100) % 2 == 0) ? 1 : 2);
                    responseData.friends[i] = data;
                }
                List<QuestionnaireFriendVO> list;
                list = new List<QuestionnaireFriendVO>();
                foreach (QuestionnaireFriendVO.Data data2 in responseData.friends)
                {
                    list.Add(new QuestionnaireFriendVO(data2));
                }
                this.m_currentQuestion.SetFriends(list);
                if (callback != null)
                {
                    callback();
                }
            }, null, 0L, false);
        }

        private static GameObject s_parent;

        public static QuestionnaireProxy s_instance = null;

        private ApiLoader m_loader;

        private MasterProxy m_masterProxy;

        private QuestionnaireVO m_currentQuestion;

        private List<QuestionnaireMasterVO> m_questionMasters = new List<QuestionnaireMasterVO>();

        private List<QuestionnaireVO> m_preQuestions = new List<QuestionnaireVO>();
    }
}
