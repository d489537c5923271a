Shader "YaoPin/FenmoSimple"
